// Stand-in for the company's application server: the IAppServerService calls of one session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmPasunBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        string usuario;
        string empresa;

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            List<object> found = new List<object>();
            if (pDataIN != null && pDataIN.Length > 1)
                Database.Run("select usuario, nombre from usuarios where usuario = @p1 and clave = @p2", new[] { pDataIN[0], pDataIN[1] }, found.AddRange);
            pDataOUT = found.ToArray();
            if (found.Count == 0)
            {
                pStError = "Usuario o clave incorrectos";
                return 1;
            }
            pStError = null;
            usuario = (string)found[0];
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = null;
            try
            {
                return Ejecutar(pDataIN, out pDataOUT);
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return -1;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Ejecutar(pDataIN, out pDataOUT);
        }

        /// <summary>
        /// Runs pDataIN[0] with the items after it bound as @p1, @p2…; out the rows' values row after row.
        /// </summary>
        static int Ejecutar(object[] pDataIN, out object[] pDataOUT)
        {
            List<object> values = new List<object>();
            int count = Database.Run((string)pDataIN[0], pDataIN.Skip(1).ToList(), values.AddRange);
            pDataOUT = values.ToArray();
            return count;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Database.Run("insert into salidas (programa, usuario, fecha) values (@p1, @p2, @p3)", new object[] { pStCodProg, usuario, DateTime.Now }, row => { });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Array.ConvertAll(pArrPrograma, codigo =>
            {
                object ruta = null;
                Database.Run("select ruta from programas where codigo = @p1", new[] { codigo }, row => ruta = row[0]);
                return ruta;
            });
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            long numero = 0;
            Database.Run("insert into rmt (empresa, datos) values (@p1, @p2); select last_insert_rowid()", new object[] { empresa, string.Join(",", pDataIN) }, row => numero = (long)row[0]);
            return (int)numero;
        }

        public object AS_GetProviderNames()
        {
            List<object> names = new List<object>();
            Database.Run("select name from sqlite_master where type = 'table' and name not like 'sqlite%'", new object[0], names.AddRange);
            return string.Join(",", names);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            if (string.IsNullOrEmpty(CommandText))
                return Records("select * from " + Database.Table(ProviderName), new object[0], Count, out RecsOut);
            return Records(CommandText, Params, Count, out RecsOut);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", Database.Columns(ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            int sent;
            return Records("select * from " + Database.Table(ProviderName) + " where \"" + Database.Columns(ProviderName)[0] + "\" = @p1", new[] { Row }, 0, out sent);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string table = Database.Table(ProviderName);
            string delta = Delta is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(Delta);
            StringBuilder refused = new StringBuilder();
            ErrorCount = 0;
            foreach (string line in delta.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('\t');
                try
                {
                    Database.Run("insert into " + table + " values (" + string.Join(", ", fields.Select((field, i) => "@p" + (i + 1))) + ")", fields, row => { });
                }
                catch (SqliteException ex)
                {
                    ErrorCount++;
                    refused.AppendLine(ex.Message);
                }
            }
            return ErrorCount == 0 ? null : refused.ToString();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Database.Run(CommandText, Params == null || "".Equals(Params) ? new object[0] : new[] { Params }, row => { });
        }

        /// <summary>
        /// Record text of the rows sql reads, at most count of them when count > 0: UTF-8 bytes,
        /// one row a line, fields tab-separated.
        /// </summary>
        static byte[] Records(string sql, IList<object> values, int count, out int sent)
        {
            StringBuilder text = new StringBuilder();
            int rows = 0;
            Database.Run(sql, values, row =>
            {
                if (count <= 0 || rows < count)
                {
                    text.Append(string.Join("\t", row)).Append('\n');
                    rows++;
                }
            });
            sent = rows;
            return Encoding.UTF8.GetBytes(text.ToString());
        }
    }
}

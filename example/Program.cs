// Example: does a Windows client's part against an application server.
// Example.exe HOST PORT USUARIO CLAVE SQL
using System;
using System.Text;
using KNmPasunBD;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Set_Appserver takes the host and the port as two strings, straight from the first
            // two arguments.
            KNmPasun pasun = new KNmPasun();
            pasun.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A return of 1 means the login was refused, and error then holds the server's
            // message.
            if (pasun.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + pasun.BuscarFechaServidor());
            // The result is a count of rows, or -1 for a statement the server rejects, in which
            // case error holds the reason.
            int count = pasun.EjecutarSQL(new object[] { args[4] }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + count);
            Console.WriteLine(count < 0 ? error : string.Join(" ", (object[])datos));

            Midas.IAppServer midas = pasun;
            // The names come back as one comma-separated string, so splitting on commas and taking
            // the first item picks the first provider.
            string providers = (string)midas.AS_GetProviderNames();
            Console.WriteLine("Providers: " + providers);
            int recsOut;
            object parametros = DBNull.Value, ownerData = null;
            // With no CommandText the whole table of that provider is read, and a Count of 0 sets
            // no row limit. The bytes are UTF-8 text with one row per line and fields separated by
            // tabs.
            byte[] records = (byte[])midas.AS_GetRecords(providers.Split(',')[0], 0, out recsOut, 0, null, ref parametros, ref ownerData);
            Console.Write(Encoding.UTF8.GetString(records));
            pasun.Dispose();
            return 0;
        }
    }
}

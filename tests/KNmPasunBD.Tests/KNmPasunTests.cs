/*
 * These tests drive KNmPasun over net.tcp against the AppServer host, which is opened once for the
 * class in this same process. The host listens on a loopback port that is free when the class
 * loads. Connect gives each test its own client, logged in or not. Sql wraps EjecutarSQL and fails
 * the test on a -1 result. The database behind the host is shared, and RestartServer keeps it.
 * Rows one test writes stay visible to the others, so each test looks its rows up by a value that
 * no other test writes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KNmPasunBD.Tests
{
    /// <summary>
    /// Each test works through KNmPasun as a client would, against the stand-in application server
    /// started in this process on a free loopback port.
    /// </summary>
    public class KNmPasunTests
    {
        /// <summary>
        /// Static fields are set up in the order they are written, so the port is known before the
        /// host on the next line uses it.
        /// </summary>
        static readonly int port = FreePort();
        static ServiceHost host = AppServer.Program.Start(port);
        static readonly object[] seededUser = { "ADMIN", "clave1" };

        /// <summary>
        /// Binding to port 0 makes the system pick a free port. The listener is stopped again so
        /// that the host can take that port.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>
        /// The return value of ProgramLogin is ignored, so a client built with a wrong password
        /// still comes back, holding a refused login.
        /// </summary>
        static KNmPasun Connect(object[] login = null)
        {
            KNmPasun pasun = new KNmPasun();
            pasun.Set_Appserver("localhost", port.ToString());
            object datos;
            string error;
            if (login != null)
                pasun.ProgramLogin(login, out datos, out error);
            return pasun;
        }

        static object[] Sql(KNmPasun pasun, params object[] sql)
        {
            object datos;
            string error;
            Assert.NotEqual(-1, pasun.EjecutarSQL(sql, out datos, out error));
            return (object[])datos;
        }

        /// <summary>
        /// The new host opens on the same port, so clients made before the restart point at an
        /// address that works again.
        /// </summary>
        static void RestartServer()
        {
            host.Close();
            host = AppServer.Program.Start(port);
        }

        [Fact]
        public void SetAppserverOpensASessionWithTheServer()
        {
            using (KNmPasun pasun = Connect())
            {
                // No login is made, yet the session already answers. The names are the tables of
                // the database, in the order the database lists them.
                Assert.Equal("usuarios,programas,salidas,rmt", pasun.AS_GetProviderNames());
            }
        }

        [Fact]
        public void ProgramLoginAcceptsTheSeededUserAndRefusesAWrongPassword()
        {
            using (KNmPasun pasun = Connect())
            {
                object datos;
                string error;
                Assert.Equal(0, pasun.ProgramLogin(seededUser, out datos, out error));
                // A successful login gives the user's usuario and nombre columns as datos.
                Assert.Equal(new object[] { "ADMIN", "Administrador" }, datos);
                Assert.Equal(1, pasun.ProgramLogin(new object[] { "ADMIN", "mala" }, out datos, out error));
                Assert.Equal("Usuario o clave incorrectos", error);
            }
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersClock()
        {
            using (KNmPasun pasun = Connect())
            {
                // The server runs in this process, so its clock and the test's clock are the same.
                // A window of one minute either side is enough.
                Assert.InRange(pasun.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void EjecutarSQLBindsValuesAndReportsABadStatement()
        {
            using (KNmPasun pasun = Connect())
            {
                Assert.Equal(new object[] { @"C:\Programas\Ventas.exe" }, Sql(pasun, "select ruta from programas where codigo = @p1", "VENTAS"));
                object datos;
                string error;
                Assert.Equal(-1, pasun.EjecutarSQL(new object[] { "selec 1" }, out datos, out error));
                // EjecutarSQL reports a bad statement through its -1 result and the error text,
                // without throwing.
                Assert.Contains("syntax error", error);
            }
        }

        [Fact]
        public void GenericRunsTheRequestAndFaultsOnABadStatement()
        {
            using (KNmPasun pasun = Connect())
            {
                object datos;
                // count(*) yields one row, so the result is 1. The count itself arrives as a long
                // (2L), which is how SQLite hands back integers.
                Assert.Equal(1, pasun.Generic(new object[] { "select count(*) from programas where codigo like @p1", "%AS" }, out datos));
                Assert.Equal(new object[] { 2L }, datos);
                // Unlike EjecutarSQL, Generic turns the server's failure into a COMException.
                COMException fault = Assert.Throws<COMException>(() => pasun.Generic(new object[] { "selec 1" }, out datos));
                Assert.Contains("syntax error", fault.Message);
            }
        }

        [Fact]
        public void ActualizarSalidasRecordsTheProgramForTheLoggedUser()
        {
            using (KNmPasun pasun = Connect(seededUser))
            {
                pasun.ActualizarSalidas("SALIDA6");
                // The server records the user of the session's login, so the row holds ADMIN.
                Assert.Equal(new object[] { "ADMIN" }, Sql(pasun, "select usuario from salidas where programa = 'SALIDA6'"));
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesEachCodesPath()
        {
            using (KNmPasun pasun = Connect())
            {
                object datos;
                pasun.BuscarPathProgramaArreglo(new object[] { "COMPRAS", "NINGUNO" }, "", "", "ADMIN", out datos);
                // A code with no program still takes its place in the output, as null.
                Assert.Equal(new object[] { @"C:\Programas\Compras.exe", null }, datos);
            }
        }

        [Fact]
        public void GenerarRMTStoresTheItemsUnderANewNumber()
        {
            using (KNmPasun pasun = Connect())
            {
                int numero = pasun.GenerarRMT(new object[] { "a", "b" });
                Assert.Equal(new object[] { "a,b" }, Sql(pasun, "select datos from rmt where numero = @p1", numero));
                // xUnit runs the tests of one class one at a time, so no other insert can fall
                // between these two, and the next number is numero + 1.
                Assert.Equal(numero + 1, pasun.GenerarRMT(new object[] { "c" }));
            }
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            using (KNmPasun pasun = Connect())
            {
                // The company is kept by the session, and GenerarRMT stores it with every row it
                // adds afterwards.
                pasun.AsignaEmpresa(new object[] { "EMPRESA9" });
                int numero = pasun.GenerarRMT(new object[] { "x" });
                Assert.Equal(new object[] { "EMPRESA9" }, Sql(pasun, "select empresa from rmt where numero = @p1", numero));
            }
        }

        [Fact]
        public void MidasReadsAnswerFromTheProvidersTable()
        {
            using (KNmPasun pasun = Connect())
            {
                int recsOut;
                object parametros = new object[] { "COMPRAS" }, ownerData = null;
                object records = pasun.AS_GetRecords("programas", 0, out recsOut, 0, "select * from programas where codigo = @p1", ref parametros, ref ownerData);
                Assert.Equal("COMPRAS\tC:\\Programas\\Compras.exe\n", Encoding.UTF8.GetString((byte[])records));
                // The ref Params is still the same one-item array after the call.
                Assert.Equal(new object[] { "COMPRAS" }, parametros);
                // An empty CommandText reads the whole table, and a Count of 1 stops after the
                // first row, so recsOut is 1.
                records = pasun.AS_GetRecords("programas", 1, out recsOut, 0, "", ref parametros, ref ownerData);
                Assert.Equal(1, recsOut);
                Assert.Equal("codigo,ruta", pasun.AS_GetParams("programas", ref ownerData));
                // The row is looked up by the table's first column, codigo.
                Assert.Equal("VENTAS\tC:\\Programas\\Ventas.exe\n", Encoding.UTF8.GetString((byte[])pasun.AS_RowRequest("programas", "VENTAS", 0, ref ownerData)));
                Assert.Equal("a,b", pasun.AS_DataRequest("programas", new object[] { "a", "b" }));
            }
        }

        [Fact]
        public void AsApplyUpdatesInsertsTheDeltaAndCountsRefusedLines()
        {
            using (KNmPasun pasun = Connect())
            {
                int errorCount;
                object ownerData = null;
                // Each line of the delta is inserted on its own. NOMINA is new and is stored.
                // VENTAS already exists, fails on the UNIQUE key, and is counted. So errorCount is
                // 1 and the refused text holds the SQLite message.
                object refused = pasun.AS_ApplyUpdates("programas", Encoding.UTF8.GetBytes("NOMINA\tC:\\N.exe\nVENTAS\tC:\\V.exe\n"), -1, out errorCount, ref ownerData);
                Assert.Equal(1, errorCount);
                Assert.Contains("UNIQUE", (string)refused);
                Assert.Equal(new object[] { @"C:\N.exe" }, Sql(pasun, "select ruta from programas where codigo = 'NOMINA'"));
            }
        }

        [Fact]
        public void AsExecuteRunsTheCommandWithItsParameter()
        {
            using (KNmPasun pasun = Connect())
            {
                object parametros = "EJECUTA12", ownerData = null;
                // A single value passed as Params is bound as @p1.
                pasun.AS_Execute("salidas", "insert into salidas values (@p1, 'U', 'F')", ref parametros, ref ownerData);
                Assert.Equal(new object[] { "U" }, Sql(pasun, "select usuario from salidas where programa = 'EJECUTA12'"));
            }
        }

        [Fact]
        public void RetryingMembersReconnectAndReplayTheLoginAfterTheServerRestarts()
        {
            // All four sessions were opened before the restart, so each of them must first get
            // past the lost channel.
            using (KNmPasun pasun = Connect(seededUser))
            using (KNmPasun refusedLogin = Connect(new object[] { "ADMIN", "mala" }))
            using (KNmPasun generic = Connect(seededUser))
            using (KNmPasun login = Connect(seededUser))
            {
                RestartServer();
                // pasun replays its ADMIN login, which the next insert shows by recording ADMIN as
                // the user.
                Assert.Equal(new object[] { 1L }, Sql(pasun, "select 1"));
                pasun.ActualizarSalidas("REINICIO13");
                Assert.Equal(new object[] { "ADMIN" }, Sql(pasun, "select usuario from salidas where programa = 'REINICIO13'"));
                object datos;
                string error;
                // refusedLogin replays the wrong password, so the call fails with the login's own
                // message.
                Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => refusedLogin.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
                // generic logged in correctly, but Generic fails after the restart, with a message
                // that asks for a new login.
                Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => generic.Generic(new object[] { "select 1" }, out datos)).Message);
                // A login made straight after the restart returns 1 with an error text, and it
                // does not succeed.
                Assert.Equal(1, login.ProgramLogin(seededUser, out datos, out error));
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void DisposeReleasesTheChannel()
        {
            KNmPasun pasun = Connect();
            pasun.Dispose();
            // After Dispose, calls fail with a COMException.
            Assert.Throws<COMException>(() => pasun.BuscarFechaServidor());
        }

        [Fact]
        public void DBNullFromACOMClientIsSentAsAnEmptyValue()
        {
            using (KNmPasun pasun = Connect())
            {
                int recsOut, errorCount;
                object parametros = DBNull.Value, ownerData = null, datos;
                pasun.AS_GetRecords("usuarios", 0, out recsOut, 0, null, ref parametros, ref ownerData);
                Assert.Equal(1, recsOut);
                // A DBNull Params goes out as an empty string, which reaches the caller back
                // through the ref. The null CommandText still reads all of usuarios, which has one
                // row.
                Assert.Equal(new object[] { "" }, parametros);
                Assert.Equal("", pasun.AS_DataRequest("usuarios", DBNull.Value));
                // A DBNull request reaches the server as an empty statement, and SQLite refuses
                // it.
                Assert.Contains("Empty SQL", Assert.Throws<COMException>(() => pasun.Generic(DBNull.Value, out datos)).Message);
                // With no refused lines the result is DBNull rather than null, as a COM client
                // would receive it.
                Assert.Equal(DBNull.Value, pasun.AS_ApplyUpdates("salidas", Encoding.UTF8.GetBytes("P\tU\tF\n"), -1, out errorCount, ref ownerData));
            }
        }
    }
}

/*
 * Checks KPrCargo against KPrCargoWCFService hosted in-process: the xUnit class fixture opens it
 * on port 8731 once for all tests in KPrCargoTests, so provider data kept in the service's static
 * dictionaries carries over between tests, while each test builds its own KPrCargo and so its own
 * session. Since the server computes answers from its inputs, tests read effects back through
 * other jobs: Generic echoes the session's user and company, and AS_GetParams returns what
 * AS_Execute stored. Failures are checked as COMException messages, and one test runs a second
 * server on port 8732.
 */
namespace KPrCargoBD.Tests {
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KPrCargoWCF;
    using Xunit;

    /// <summary>
    /// Opens the stand-in application server in-process for the tests of one class.
    /// </summary>
    public class ServerFixture : IDisposable {
        /// <summary>
        /// Must name the same port as the host opened below and the filter in Connections.
        /// </summary>
        public const string Address = "localhost:8731";
        public const string Name = "KPrCargoWCF";
        /// <summary>
        /// Opened when the fixture is built, before the first test; if the port is taken,
        /// construction throws and the class's tests fail.
        /// </summary>
        private readonly ServiceHost host = KPrCargoWCFService.Open(8731, Name);

        public void Dispose() {
            host.Close();
        }
    }

    /// <summary>
    /// Drives KPrCargo through its public methods, as the MIDAS client does, one job a test,
    /// then the rules and error paths the jobs rest on.
    /// </summary>
    public class KPrCargoTests : IClassFixture<ServerFixture> {
        /// <summary>
        /// Only picks the server; the session has no user until ProgramLogin.
        /// </summary>
        private static KPrCargo Connect() {
            var cargo = new KPrCargo();
            cargo.Set_Appserver(ServerFixture.Address, ServerFixture.Name);
            return cargo;
        }

        private static KPrCargo Login(string user) {
            var cargo = Connect();
            object dataOut;
            string error;
            // One element suffices: the server reads only the first as the user and rejects it
            // when empty.
            Assert.Equal(0, cargo.ProgramLogin(new object[] { user }, out dataOut, out error));
            return cargo;
        }

        [Fact]
        public void Set_Appserver_OpensOneSessionPerChannel() {
            var cargo = Login("ana");
            object dataOut;
            cargo.Generic(new object[0], out dataOut);
            Assert.Equal("ana", ((object[])dataOut)[0]);
            // Counted after a call, so the first channel's connection is already established; an
            // equal count after reconnecting shows the old connection was closed.
            int connections = Connections();
            cargo.Set_Appserver(ServerFixture.Address, ServerFixture.Name);
            cargo.Generic(new object[0], out dataOut);
            // The new session knows no user: Generic puts the session's user first, and nothing
            // logged in on this channel.
            Assert.Null(((object[])dataOut)[0]);
            Assert.Equal(connections, Connections());
        }

        private static int Connections() {
            // Only client ends match, since their remote port is the server's; server-side ends
            // have the client's port as remote.
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == 8731 && c.State == TcpState.Established);
        }

        [Fact]
        public void ProgramLogin_ReturnsServerCodeOutputAndText() {
            var cargo = Connect();
            object dataOut;
            string error;
            Assert.Equal(0, cargo.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_RefusedOrNotAnArray() {
            var cargo = Connect();
            object dataOut;
            string error;
            Assert.Equal(1, cargo.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Falta el usuario", error);
            // Unlike AS_DataRequest and Generic, ProgramLogin does not turn DBNull into { "" }; it
            // throws instead.
            Assert.Throws<COMException>(() => cargo.ProgramLogin(DBNull.Value, out dataOut, out error));
        }

        [Fact]
        public void AppServer_ReadsWhatTheServerHolds() {
            var cargo = Login("ana");
            int count;
            object owner = null;
            cargo.AS_ApplyUpdates("Lectura", "filas", 0, out count, ref owner);
            Assert.Contains("Lectura", ((string)cargo.AS_GetProviderNames()).Split(','));
            object parameters = new object[] { 1, "b" };
            // The stored delta comes back, and the count is 1 because a record exists; OwnerData
            // becomes the command text followed by the parameters.
            Assert.Equal("filas", cargo.AS_GetRecords("Lectura", -1, out count, 0, "SELECT", ref parameters, ref owner));
            Assert.Equal(1, count);
            Assert.Equal(new object[] { "SELECT", 1, "b" }, (object[])owner);
            Assert.Equal("fila", cargo.AS_RowRequest("Lectura", "fila", 0, ref owner));
            Assert.Equal(new object[] { 1, "a" }, (object[])cargo.AS_DataRequest("Lectura", new object[] { 1, "a" }));
        }

        [Fact]
        public void AppServer_WritesDeltaAndParams() {
            var cargo = Login("ana");
            int errors;
            object owner = null;
            // The server returns null, which reaches the caller as DBNull.Value itself.
            Assert.Same(DBNull.Value, cargo.AS_ApplyUpdates("Escritura", new byte[] { 1, 2 }, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            object parameters = new object[] { "COD", 7 };
            cargo.AS_Execute("Escritura", "UPDATE", ref parameters, ref owner);
            Assert.Equal(new object[] { "COD", 7 }, (object[])cargo.AS_GetParams("Escritura", ref owner));
        }

        [Fact]
        public void AS_GetRecords_ConvertsCommandTextAndParams() {
            var cargo = Login("ana");
            int count;
            object owner = null;
            object parameters = 5;
            // No test stores under Vacio, so there are no records and the count is 0; the null
            // command text arrives as "", 5 as { 5 }, and Params comes back as "".
            cargo.AS_GetRecords("Vacio", -1, out count, 0, null, ref parameters, ref owner);
            Assert.Equal(new object[] { "", 5 }, (object[])owner);
            Assert.Equal("", parameters);
            Assert.Equal(0, count);
            parameters = DBNull.Value;
            cargo.AS_GetRecords("Vacio", -1, out count, 0, "SELECT", ref parameters, ref owner);
            Assert.Equal(new object[] { "SELECT", "" }, (object[])owner);
        }

        [Fact]
        public void DBNull_BecomesOneEmptyString() {
            var cargo = Login("ana");
            Assert.Equal(new object[] { "" }, (object[])cargo.AS_DataRequest("Lectura", DBNull.Value));
            object dataOut;
            Assert.Equal(1, cargo.Generic(DBNull.Value, out dataOut));
            // The output holds user, company, then the input, so its third element is the one
            // converted from DBNull.
            Assert.Equal("", ((object[])dataOut)[2]);
        }

        [Fact]
        public void Generic_ForwardsTheArray() {
            var cargo = Login("ana");
            object dataOut;
            Assert.Equal(2, cargo.Generic(new object[] { "x", 3 }, out dataOut));
            // No AsignaEmpresa ran in this session, so the company slot is null.
            Assert.Equal(new object[] { "ana", null, "x", 3 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerDate() {
            // Server and test share a clock; a minute either way absorbs the call's delay.
            Assert.InRange(Login("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesServer() {
            var cargo = Login("ana");
            var output = Console.Out;
            var log = new StringWriter();
            // The server logs each call to the console in this same process, so redirecting
            // Console captures ActualizarSalidas, which returns nothing to check.
            Console.SetOut(log);
            try {
                cargo.ActualizarSalidas("PRG09");
            } finally {
                Console.SetOut(output);
            }
            Assert.Contains("ActualizarSalidas PRG09", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathEachProgram() {
            object dataOut;
            Login("ana").BuscarPathProgramaArreglo(new object[] { "nomina", "cargos" }, "modo=1", "ADM", "ana", out dataOut);
            // One path per program, built as type/user/program?params.
            Assert.Equal(new object[] { "ADM/ana/nomina?modo=1", "ADM/ana/cargos?modo=1" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsServerCount() {
            // The server answers with the array's length.
            Assert.Equal(3, Login("ana").GenerarRMT(new object[] { "RMT", 2026, 12 }));
        }

        [Fact]
        public void AsignaEmpresa_SetsSessionCompany() {
            var cargo = Login("ana");
            cargo.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            cargo.Generic(new object[0], out dataOut);
            Assert.Equal("EMP01", ((object[])dataOut)[1]);
        }

        [Fact]
        public void EjecutarSQL_ReturnsCodeDataAndText() {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana").EjecutarSQL(new object[] { "SELECT 1", 2 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 2 }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Errors_ReachClientAsCOMException() {
            var cargo = Login("ana");
            // An empty array makes the server index past its end, and the fault shows WCF's
            // generic text instead of the server's exception.
            var fault = Assert.Throws<COMException>(() => cargo.AsignaEmpresa(new object[0]));
            Assert.StartsWith("The server was unable to process the request", fault.Message);
            int errors;
            object owner = null;
            // A null provider name fails in the server's dictionary and gives the same generic
            // fault.
            fault = Assert.Throws<COMException>(() => cargo.AS_ApplyUpdates(null, "x", 0, out errors, ref owner));
            Assert.StartsWith("The server was unable to process the request", fault.Message);
            // A string instead of an array fails with InvalidCastException, whose name the message
            // carries, unlike the server faults above.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => cargo.GenerarRMT("RMT")).Message);
        }

        [Fact]
        public void LostServer_ReportsInactivityMessage() {
            // A separate port keeps the shared fixture host running while this one is closed.
            var host = KPrCargoWCFService.Open(8732, ServerFixture.Name);
            var cargo = new KPrCargo();
            cargo.Set_Appserver("localhost:8732", ServerFixture.Name);
            object dataOut;
            string error;
            cargo.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            host.Close();
            // Reopened so the server answers again, but the session opened before is gone, so the
            // next call must report inactivity.
            host = KPrCargoWCFService.Open(8732, ServerFixture.Name);
            try {
                var lost = Assert.Throws<COMException>(() => cargo.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
            } finally {
                host.Close();
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel() {
            var cargo = Login("ana");
            cargo.Dispose();
            // After Dispose the channel is closed and calls fail with a message naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => cargo.AS_GetProviderNames()).Message);
        }
    }
}

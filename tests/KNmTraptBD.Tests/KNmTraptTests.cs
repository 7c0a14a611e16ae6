/*
 * Runs a real KNmTrapt client against an AppServer hosted in the same process on a free loopback
 * port, so every call crosses net.tcp. xUnit builds a new instance for each test, which gives each
 * test its own host, client and captured server log, and Dispose tears them down. The server logs
 * each operation with its input, which lets tests check calls that return nothing. LoseSession
 * restarts the host on the same port, which drops the per-session login. The AppServer provider
 * store is static, so saved rows outlive a restart and stay visible to later tests in the process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmTraptWCF;
using Xunit;

namespace KNmTraptBD.Tests
{
    public class KNmTraptTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KNmTrapt trapt = new KNmTrapt();
        private readonly StringWriter serverLines = new StringWriter();
        /// <summary>
        /// Passed by ref to every provider call, so whatever the server writes back, such as
        /// AS_Execute's command text, lands here.
        /// </summary>
        private object ownerData;

        public KNmTraptTests()
        {
            // Binding to port 0 lets the system choose a free port, and stopping the listener
            // frees that port number for AppServer.Open.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Open(port);
            // Console.SetOut affects the whole process, and the writer is synchronized because the
            // service runs its operations on other threads.
            Console.SetOut(TextWriter.Synchronized(serverLines));
            trapt.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            trapt.Dispose();
            host.Abort();
        }

        /// <summary>
        /// The result is ignored so that tests can start from a refused login, as Login("") does.
        /// </summary>
        private void Login(string password)
        {
            object dataOut;
            string error;
            trapt.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        /// <summary>
        /// The stub server returns null from AS_ApplyUpdates, and the assertion expects KNmTrapt to
        /// hand that back as DBNull.Value.
        /// </summary>
        private void Save(string provider, string rows)
        {
            int errorCount;
            Assert.Equal(DBNull.Value, trapt.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(rows), -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        private string Read(string provider, out int recsOut)
        {
            object parameters = DBNull.Value;
            object rows = trapt.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
            // The DBNull.Value sent as parameters is expected to come back as an empty string
            // after the round trip.
            Assert.Equal("", parameters);
            return Encoding.UTF8.GetString((byte[])rows);
        }

        private void LoseSession()
        {
            // Closing the host ends every open session, so the server no longer holds the user
            // from the earlier login.
            host.Close();
            host = AppServer.Open(port);
        }

        [Fact]
        public void ProgramLogin_AcceptsUserAndRefusesEmptyPassword()
        {
            object dataOut;
            string error;
            Assert.Equal(0, trapt.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Assert.Equal(1, trapt.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
        }

        [Fact]
        public void SavedRowsAreReadBack()
        {
            Login("secreto");
            Save("clientes", "1;Ana\n2;Luis");
            int recsOut;
            Assert.Equal("1;Ana\n2;Luis", Read("clientes", out recsOut));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ProviderNamesListSavedProvider()
        {
            Login("secreto");
            Save("empresas", "01;Kactus");
            Assert.Contains("empresas", ((string)trapt.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void ProviderRequestsReachTheServer()
        {
            Login("secreto");
            Save("cargos", "1;Gerente\n2;Analista");
            Assert.Equal(2, trapt.AS_GetParams("cargos", ref ownerData));
            Assert.Equal("fila", trapt.AS_RowRequest("cargos", "fila", 0, ref ownerData));
            // These expectations, and those of Generic below, agree with a DBNull argument
            // reaching the server as a one-element array holding "": the stub joins that array to
            // "", returns its length 1 and reverses it to {""}.
            Assert.Equal("", trapt.AS_DataRequest("cargos", DBNull.Value));
            object parameters = "";
            trapt.AS_Execute("cargos", "borrar", ref parameters, ref ownerData);
            Assert.Equal("borrar", ownerData);
        }

        [Fact]
        public void ProgramOperationsBringBackServerAnswers()
        {
            Login("secreto");
            object dataOut;
            string error;
            Assert.Equal(1, trapt.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.InRange(trapt.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            trapt.BuscarPathProgramaArreglo(new object[] { "NmNomin" }, "", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "programas/NmNomin.exe" }, dataOut);
            // The stub returns the number of elements sent, two here.
            Assert.Equal(2, trapt.GenerarRMT(new object[] { "01", "2026" }));
            Assert.Equal(0, trapt.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            trapt.ActualizarSalidas("NM001");
            trapt.AsignaEmpresa(new object[] { "01" });
            // These two calls return nothing, so the captured server log is the only evidence that
            // they arrived.
            Assert.Contains("ActualizarSalidas NM001", serverLines.ToString());
            Assert.Contains("AsignaEmpresa 01", serverLines.ToString());
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login("secreto");
            trapt.Dispose();
            Assert.Contains("Disposed", Assert.Throws<COMException>(() => trapt.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ServerFaultsBecomeComExceptions()
        {
            // Before any login the server faults with this message, and KNmTrapt is expected to
            // raise it as a COMException with the same text.
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => trapt.AS_GetProviderNames()).Message);
            Login("secreto");
            int recsOut;
            Assert.Equal("Proveedor desconocido: nada", Assert.Throws<COMException>(() => Read("nada", out recsOut)).Message);
        }

        [Fact]
        public void LostSessionLogsInAgainOrReportsInactivity()
        {
            Login("secreto");
            Save("areas", "1;Nomina");
            LoseSession();
            // Clearing the log leaves only lines written after the session loss, so the next check
            // can only see a new login.
            serverLines.GetStringBuilder().Clear();
            int recsOut;
            // The read succeeds after the restart because the rows are kept in the static store,
            // and the log then shows KNmTrapt logging in again as "ana".
            Assert.Equal("1;Nomina", Read("areas", out recsOut));
            Assert.Contains("ProgramLogin ana", serverLines.ToString());
            LoseSession();
            object dataOut;
            // A second loss of session is expected to end in a COMException carrying the
            // inactivity message instead of another silent login.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => trapt.Generic(DBNull.Value, out dataOut)).Message);
        }

        [Fact]
        public void FailedLoginAgainIsReported()
        {
            Login("");
            LoseSession();
            int recsOut;
            // The new login that follows the lost session uses the refused credentials, so its
            // error text is expected to surface from the read.
            Assert.Equal("Usuario y clave son obligatorios", Assert.Throws<COMException>(() => Read("clientes", out recsOut)).Message);
            LoseSession();
            object dataOut;
            string error;
            // After one more lost session, even a login with a valid password is expected to
            // return 1 with a non-empty error.
            Assert.Equal(1, trapt.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }
    }
}

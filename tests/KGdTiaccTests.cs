using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;

namespace KGdTiaccBD.Tests
{
    /// <summary>
    /// Drives KGdTiacc as a COM client does, against the stand-in application server.
    /// </summary>
    public class KGdTiaccTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture server;
        private object owner = null;

        public KGdTiaccTests(AppServerFixture server) { this.server = server; }

        private KGdTiacc Connect(string password = "secreto")
        {
            KGdTiacc client = new KGdTiacc();
            client.Set_Appserver("localhost", server.Port);
            object data;
            string error;
            client.ProgramLogin(new object[] { "ana", password }, out data, out error);
            return client;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServiceCodeDataAndError()
        {
            using KGdTiacc client = Connect("");
            object data;
            string error;

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal("", error);

            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Empty((object[])data);
            Assert.Equal("Usuario o clave vacios", error);

            // A server that takes the connection and never answers: the login times out after a
            // minute and is not reported as accepted.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            using KGdTiacc timedOut = new KGdTiacc();
            timedOut.Set_Appserver("localhost", ((IPEndPoint)silent.LocalEndpoint).Port.ToString());
            // Only "not zero" is checked, because the code a timeout produces is not fixed here.
            Assert.NotEqual(0, timedOut.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
            silent.Stop();
        }

        [Fact]
        public void AS_GetRecords_NormalisesNullTextAndNonArrayParams_AndResetsParams()
        {
            using KGdTiacc client = Connect();
            int errors, recs;
            client.AS_ApplyUpdates("Clientes", "fila 1", 0, out errors, ref owner);

            object param = DBNull.Value;
            Assert.Equal("fila 1", client.AS_GetRecords("Clientes", -1, out recs, 0, null, ref param, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal("", param);

            param = "x";
            Assert.Equal("fila 1", client.AS_GetRecords("Clientes", -1, out recs, 0, "select", ref param, ref owner));
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_ForwardsTheDelta_AndANullResultComesBackAsDBNull()
        {
            using KGdTiacc client = Connect();
            int errors, recs;
            object param = DBNull.Value;

            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Pedidos", "delta", 0, out errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal("delta", client.AS_GetRecords("Pedidos", -1, out recs, 0, "", ref param, ref owner));
        }

        [Fact]
        public void AS_Execute_ForwardsTheCommand()
        {
            using KGdTiacc client = Connect();
            object param = "";
            client.AS_Execute("Ventas", "update ventas", ref param, ref owner);
            Assert.Equal("update ventas", client.AS_GetParams("Ventas", ref owner));
        }

        [Fact]
        public void AS_GetProviderNames_NamesTheProvidersWithRecords()
        {
            using KGdTiacc client = Connect();
            int errors;
            client.AS_ApplyUpdates("Productos", "delta", 0, out errors, ref owner);
            // Contains, not Equal, because providers written by other tests stay in the shared
            // store until a restart.
            Assert.Contains("Productos", ((string)client.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_DataRequest_SendsDBNullAsOneEmptyString_AndRejectsOtherNonArrays()
        {
            using KGdTiacc client = Connect();
            Assert.Equal(1, client.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal(2, client.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("Clientes", "a"));
            Assert.Equal("fila", client.AS_RowRequest("Clientes", "fila", 0, ref owner));
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyString()
        {
            using KGdTiacc client = Connect();
            object data;
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerDate()
        {
            using KGdTiacc client = Connect();
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_And_AsignaEmpresa_ReachTheServer()
        {
            using KGdTiacc client = Connect();
            client.ActualizarSalidas("PRG01");
            client.AsignaEmpresa(new object[] { "EMP07" });
            Assert.True(server.Printed("ActualizarSalidas PRG01"));
            Assert.True(server.Printed("AsignaEmpresa EMP07"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheServiceData_AndANonArrayBecomesCOMException()
        {
            using KGdTiacc client = Connect();
            object data;
            client.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "", "A", "ana", out data);
            Assert.Equal(new object[] { "PRG01" }, data);

            COMException error = Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("PRG01", "", "A", "ana", out data));
            // A string instead of an array fails inside the client, and the error message starts
            // with the exception's type name and two spaces.
            Assert.StartsWith("System.InvalidCastException  ", error.Message);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServiceCode()
        {
            using KGdTiacc client = Connect();
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServiceCodeDataAndError()
        {
            using KGdTiacc client = Connect();
            object data;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out data, out error));
            Assert.Equal(new object[] { "select 1" }, data);
            Assert.Equal("", error);

            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void Failures_BecomeCOMException_AFaultWithItsMessageAlone()
        {
            using KGdTiacc client = Connect();
            int recs;
            object param = DBNull.Value;
            COMException fault = Assert.Throws<COMException>(() => client.AS_GetRecords("Nadie", -1, out recs, 0, "", ref param, ref owner));
            Assert.Equal("El proveedor Nadie no tiene registros", fault.Message);
            fault = Assert.Throws<COMException>(() => client.AS_Execute("Ventas", "", ref param, ref owner));
            Assert.Equal("Comando vacio para Ventas", fault.Message);

            // Set_Appserver was never called, so there is no channel, and the
            // NullReferenceException comes back with its type name as a prefix.
            COMException other = Assert.Throws<COMException>(() => new KGdTiacc().BuscarFechaServidor());
            Assert.StartsWith("System.NullReferenceException  ", other.Message);
        }

        [Fact]
        public void AfterADroppedConnection_CallsLogInAgainAndRetry_ButAS_ExecuteDoesNot()
        {
            using KGdTiacc accepted = Connect();
            using KGdTiacc refused = Connect("");
            KGdTiacc executing = Connect();
            // Restart kills the server process and starts a new one on the same port, which drops
            // all three sessions and empties the stores.
            server.Restart();

            Assert.Equal("fila", accepted.AS_RowRequest("Clientes", "fila", 0, ref owner));
            COMException error = Assert.Throws<COMException>(() => refused.AS_GetProviderNames());
            Assert.Equal("Usuario o clave vacios", error.Message);
            object param = "";
            // AS_Execute is expected to fail rather than reconnect and repeat the command.
            Assert.Throws<COMException>(() => executing.AS_Execute("Ventas", "update ventas", ref param, ref owner));
        }

        [Fact]
        public void Dispose_DoesNothingWithoutAChannel_AndClosesIt()
        {
            // A client that never opened a channel must be disposable without an exception.
            new KGdTiacc().Dispose();

            KGdTiacc client = Connect();
            client.Dispose();
            COMException error = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // After Dispose, a call is expected to fail with ObjectDisposedException named in the
            // message.
            Assert.Contains("ObjectDisposedException", error.Message);
        }
    }
}

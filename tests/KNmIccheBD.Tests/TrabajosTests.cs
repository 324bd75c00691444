using System;
using System.Runtime.InteropServices;
using AppServer;
using Xunit;

namespace KNmIccheBD.Tests
{
    /// <summary>
    /// One test a job of KNmIcche, against one stand-in server started in-process on a free
    /// loopback port.
    /// </summary>
    public class TrabajosTests : IClassFixture<TrabajosTests.ServidorCompartido>
    {
        public class ServidorCompartido : IDisposable
        {
            /// <summary>
            /// Port 0 takes any free port, and 600 idle seconds keep the sessions open through the
            /// tests.
            /// </summary>
            public readonly Servidor Servidor = Servidor.Iniciar(0, 600);

            public void Dispose()
            {
                Servidor.Dispose();
            }
        }

        readonly KNmIcche cliente;

        public TrabajosTests(ServidorCompartido compartido)
        {
            cliente = Conectado.Cliente(compartido.Servidor);
        }

        [Fact]
        public void ProgramLoginDevuelveElUsuarioOElErrorDelServidor()
        {
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "luis" }, out object datos, out string error));
            Assert.Equal(new object[] { "luis" }, (object[])datos);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void ProveedorGuardaYDevuelveSusRegistros()
        {
            object dueno = null;
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Cargos", new object[] { "Jefe", "Auxiliar" }, 0, out int errores, ref dueno));

            object parametros = DBNull.Value;
            object registros = cliente.AS_GetRecords("Cargos", -1, out int cuantos, 0, null, ref parametros, ref dueno);

            Assert.Equal(new object[] { "Jefe", "Auxiliar" }, (object[])registros);
            Assert.Equal(2, cuantos);
            // Params sent as DBNull.Value are expected back as an empty string, and AS_GetParams
            // as the array the server kept from this AS_GetRecords.
            Assert.Equal("", parametros);
            Assert.Equal(new object[] { "" }, (object[])cliente.AS_GetParams("Cargos", ref dueno));
            // Other tests share the server's providers, so the list is only checked to contain
            // Cargos.
            Assert.Contains("Cargos", ((string)cliente.AS_GetProviderNames()).Split(','));
            Assert.Equal("Auxiliar", cliente.AS_RowRequest("Cargos", 1, 0, ref dueno));
        }

        [Fact]
        public void AS_DataRequestYAS_ExecuteDevuelvenLoQueElServidorResponde()
        {
            object dueno = null;
            Assert.Equal(new object[] { "" }, (object[])cliente.AS_DataRequest("Cargos", DBNull.Value));

            object parametros = 5;
            cliente.AS_Execute("Cargos", "borrar", ref parametros, ref dueno);
            Assert.Equal("borrar", parametros);
        }

        [Fact]
        public void GenericDevuelveLaRespuestaDelServidor()
        {
            Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out object datos));
            Assert.Equal(new object[] { "b", "a" }, (object[])datos);
        }

        [Fact]
        public void EjecutarSQLCorreEnLaEmpresaAsignada()
        {
            cliente.AsignaEmpresa(new object[] { "E01" });

            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out object datos, out string error));
            Assert.Equal(new object[] { "ana", "E01", "select 1" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidorDevuelveLaFechaDelServidor()
        {
            DateTime antes = DateTime.Now;
            // The server runs in this process on the same clock, so its time must fall between the
            // two local readings.
            Assert.InRange(cliente.BuscarFechaServidor(), antes, DateTime.Now);
        }

        [Fact]
        public void GenerarRMTDevuelveLaRespuestaDelServidor()
        {
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void ActualizarSalidasDeUnProgramaCerradoLanzaCOMException()
        {
            cliente.BuscarPathProgramaArreglo(new object[] { "P1" }, "-x", "A", "ana", out object rutas);
            // The path joins type, user and program with slashes, then a space and the params:
            // A/ana/P1 -x.
            Assert.Equal(new object[] { "A/ana/P1 -x" }, (object[])rutas);

            cliente.ActualizarSalidas("P1");
            // The first call closed P1, so the second gets the server's fault, whose reason is
            // expected as the COMException message.
            COMException exc = Assert.Throws<COMException>(() => cliente.ActualizarSalidas("P1"));
            Assert.Equal("Programa no abierto: P1", exc.Message);
        }
    }
}

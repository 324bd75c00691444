using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using AppServer;
using Xunit;

namespace KNmIccheBD.Tests
{
    public class ConexionTests
    {
        [Fact]
        public void ProgramLoginSinServidorDevuelveCeroYElErrorDeConexion()
        {
            // Port 0 lets the system pick a free port, and stopping the listener at once leaves
            // that port with nothing listening.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();

            KNmIcche cliente = new KNmIcche();
            cliente.Set_Appserver("localhost", puerto.ToString());
            int ret = cliente.ProgramLogin(new object[] { "ana" }, out object datos, out string error);

            Assert.Equal(0, ret);
            Assert.Equal(0, datos);
            Assert.Contains("net.tcp://localhost:" + puerto, error);
        }

        [Fact]
        public void TrasLaSesionCerradaReconectaConElUltimoLogin()
        {
            // An idle time of 1 second, with the 2.5-second sleep below, has the server close both
            // sessions before the next calls.
            using (Servidor servidor = Servidor.Iniciar(0, 1))
            {
                KNmIcche cliente = Conectado.Cliente(servidor);
                cliente.AsignaEmpresa(new object[] { "E01" });
                KNmIcche sinUsuario = Conectado.Cliente(servidor);
                sinUsuario.ProgramLogin(new object[] { "" }, out object nada, out string error);
                Thread.Sleep(2500);

                Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => sinUsuario.AS_GetProviderNames()).Message);

                COMException exc = Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out nada));
                Assert.Contains("inactividad", exc.Message);

                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out object datos, out error));
                // The call after the idle error works again as ana, but the company is null
                // because the server's new session starts with no AsignaEmpresa.
                Assert.Equal(new object[] { "ana", null, "select 1" }, (object[])datos);
            }
        }

        [Fact]
        public void TrasDisposeUnaLlamadaLanzaCOMException()
        {
            using (Servidor servidor = Servidor.Iniciar(0, 600))
            {
                KNmIcche cliente = Conectado.Cliente(servidor);
                cliente.Dispose();

                Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
            }
        }
    }
}

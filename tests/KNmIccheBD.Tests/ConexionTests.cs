using System.Net;
using System.Net.Sockets;
using Xunit;

namespace KNmIccheBD.Tests
{
    public class ConexionTests
    {
        [Fact]
        public void ProgramLoginSinServidorDevuelveCeroYElErrorDeConexion()
        {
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
    }
}

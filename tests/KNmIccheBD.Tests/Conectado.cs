using AppServer;
using Xunit;

namespace KNmIccheBD.Tests
{
    /// <summary>
    /// Creates a KNmIcche as a COM client does, connected to the stand-in server and logged in as
    /// "ana".
    /// </summary>
    static class Conectado
    {
        public static KNmIcche Cliente(Servidor servidor)
        {
            KNmIcche cliente = new KNmIcche();
            cliente.Set_Appserver("localhost", servidor.Puerto.ToString());
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out object datos, out string error));
            return cliente;
        }
    }
}

using System;
using KNmIccheBD;

namespace Ejemplo
{
    /// <summary>
    /// Uses KNmIcche as a COM client does: creates it, connects, logs in, writes and reads the
    /// records of provider "Empleados", asks for the server's date and closes.
    /// Arguments: host port user.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmIcche cliente = new KNmIcche();
            cliente.Set_Appserver(args[0], args[1]);

            int resultado = cliente.ProgramLogin(new object[] { args[2] }, out object datos, out string error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);

            object dueno = null;
            cliente.AS_ApplyUpdates("Empleados", new object[] { "Ana Rojas", "Luis Pardo" }, 0, out int errores, ref dueno);

            object parametros = DBNull.Value;
            object registros = cliente.AS_GetRecords("Empleados", -1, out int cuantos, 0, "", ref parametros, ref dueno);
            Console.WriteLine("AS_GetRecords: " + cuantos + " registros");
            foreach (object registro in (object[])registros)
            {
                Console.WriteLine("  " + registro);
            }

            Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());
            cliente.Dispose();
        }
    }
}

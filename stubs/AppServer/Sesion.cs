// Stand-in for the application server's session: each reply is computed from what the call sends.
// It keeps no data beyond the server's run and runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmIccheBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One connection's session, with its user, company and open programs. The providers'
    /// records belong to the server and are shared by all sessions.
    /// </summary>
    class Sesion : IKNmIccheWCF
    {
        /// <summary>
        /// User of the last successful ProgramLogin; null until then.
        /// </summary>
        internal string Usuario;
        object empresa;
        readonly HashSet<string> programas = new HashSet<string>();
        readonly Servidor servidor;

        public Sesion(Servidor servidor)
        {
            this.servidor = servidor;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (servidor.Registros)
            {
                if (!servidor.Registros.TryGetValue(ProviderName, out List<object> registros))
                {
                    registros = servidor.Registros[ProviderName] = new List<object>();
                }
                registros.AddRange(Delta as object[] ?? new[] { Delta });
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (servidor.Registros)
            {
                servidor.Parametros[ProviderName] = Params;
                IEnumerable<object> registros = servidor.Registros.TryGetValue(ProviderName, out List<object> todos) ? todos : Enumerable.Empty<object>();
                object[] salida = (Count == -1 ? registros : registros.Take(Count)).ToArray();
                RecsOut = salida.Length;
                return salida;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        public object AS_GetProviderNames()
        {
            lock (servidor.Registros)
            {
                return string.Join(",", servidor.Registros.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (servidor.Registros)
            {
                return servidor.Parametros.TryGetValue(ProviderName, out object[] parametros) ? parametros : null;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (servidor.Registros)
            {
                return servidor.Registros[ProviderName][Convert.ToInt32(Row)];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = Convert.ToString(pDataIN[0]);
            if (usuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            Usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (!programas.Remove(pStCodProg))
            {
                throw new FaultException("Programa no abierto: " + pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                programas.Add(Convert.ToString(pArrPrograma[i]));
                pDataOUT[i] = pStTipUsua + "/" + pStCodUsua + "/" + pArrPrograma[i] + " " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sentencia = Convert.ToString(pDataIN[0]);
            if (sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { Usuario, empresa, sentencia };
            pStError = "";
            return 0;
        }
    }
}

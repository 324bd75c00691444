/*
 * Exposes a WCF session service to COM clients. KNmIcche holds one channel to IKNmIccheWCF, turns
 * COM variants into object arrays, forwards each call, and maps service exceptions to
 * COMException. Set_Appserver builds the channel from two stored values. ProgramLogin keeps its
 * input so that InicializaServer can later rebuild the channel and log in again. Six AS_ methods
 * and EjecutarSQL retry once after a CommunicationException; AS_ApplyUpdates, AS_GetRecords and
 * EjecutarSQL also retry after a TimeoutException. The other methods only rethrow, and Dispose
 * closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KNmIccheBD.ServiceReference;
using KactusDiscovery;

namespace KNmIccheBD
{
    /// <summary>
    /// Registers the class for COM under a fixed GUID and ProgId. AutoDual makes every public
    /// member, including the AS_ methods, callable through both IDispatch and a vtable.
    /// </summary>
    [ComVisible(true), Guid("D958AEEA-76DF-4C29-B058-2E0A29DAC5B0"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmIccheBD.KNmIcche")]
    public class KNmIcche : IKNmIcche, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel built by Set_Appserver and replaced by each InicializaServer. It stays null
        /// until Set_Appserver runs, so any earlier call throws a NullReferenceException, which the
        /// general catch turns into a COMException.
        /// </summary>
        IKNmIccheWCF com;
        /// <summary>
        /// Fixed text appended to the exception type name when a timeout, and in some methods a
        /// communication failure, is reported without a retry.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// g_data_in holds the last ProgramLogin input, which InicializaServer replays. g_data_out
        /// only receives that replayed login's output.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// g_valueA and g_valueB are the Set_Appserver arguments kept for rebuilding the channel.
        /// g_Txterror receives the error text of a replayed login.
        /// </summary>
        String g_Txterror, g_valueA, g_valueB;
        /// <summary>
        /// On a fault, the service message becomes a COMException. On a communication failure or
        /// timeout, the channel is rebuilt and the call is repeated once.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the caller
                // as a null variant instead of an empty object reference.
                return Resp == null ? DBNull.Value : Resp;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                // An exception thrown by InicializaServer or by the repeated call inside this
                // catch block escapes to the caller as it is, because the sibling catch clauses do
                // not cover it.
                InicializaServer();
                var Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return Resp == null ? DBNull.Value : Resp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return Resp == null ? DBNull.Value : Resp;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }

        }


        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // The contract takes CommandText as a string, so a null from COM is sent as an empty
            // string instead.
            if (CommandText == null) CommandText = "";

            // A DBNull Params becomes "" and is then wrapped below. The service therefore receives
            // a one-element array holding "".
            if (Params is System.DBNull) Params = "";
            object[] Pars;

            // The contract needs object[]. A single non-array value such as 5 is wrapped as { 5 },
            // while an array passes through unchanged.
            if (Params is object[] & !(Params is DBNull))
            {
                Pars = (object[])Params;
            }

            else
            {
                Pars = new object[1];
                Pars[0] = Params;
            }
            try
            {

                var Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);
                // The caller's Params is always reset to an empty string, whatever the service
                // returned through Pars.
                Params = "";
                return Resp;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);
                Params = "";
                return Resp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);
                Params = "";
                return Resp;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datas;

            // Any non-DBNull Data must already be an object array. Because this cast runs before
            // the try block, an InvalidCastException reaches the caller unwrapped.
            if (!(Data is System.DBNull)) { Datas = (object[])Data; }

            else { Datas = new object[1]; Datas[0] = ""; }

            try
            {
                return com.AS_DataRequest(ProviderName, Datas);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datas);
            }
            catch (TimeoutException exc)
            {
                // Unlike the first two AS_ methods, a timeout here is not retried. It is reported
                // as the exception type name followed by Message.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }

        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        /// <summary>
        /// Nothing is retried here: a communication failure is passed on as a COMException carrying
        /// its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        /// <summary>
        /// Before the service call, the input is stored in g_data_in so that InicializaServer can
        /// repeat this exact login on a new channel.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                // A p_data_in that is not an object array fails this cast. The general catch then
                // turns it into a COMException.
                object[] arreIn = (object[])p_data_in;
                object[] arrOut;
                int Ret = com.ProgramLogin(arreIn, out arrOut, out p_txtError);
                p_data_out = arrOut;
                return Ret;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                // A communication failure or timeout does not throw here. It returns 0, sets
                // p_data_out to a boxed 0 and sets p_txtError to the exception text. Since
                // InicializaServer only treats 1 as a failed login, a replayed login that hits
                // this path does not stop the retry.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;

            // A DBNull input is sent as { "" }; any other value must be an object array, or the
            // cast throws outside the try block.
            if (pDataIN is System.DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            else
            {
                arrDataIN = (object[])pDataIN;
            }
            try
            {
                object[] arrOut;
                int Ret = com.Generic(arrDataIN, out arrOut);
                pDataOUT = arrOut;
                return Ret;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                // Both a communication failure and a timeout are reported as the type name plus
                // Message, with no retry.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }

        }
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor( );
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                // The methods from here on place two spaces between the type name and the text of
                // the COMException message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrOut);
                pDataOUT = arrOut;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try block, so a non-array pDataIN is reported through the
                // general catch as a COMException.
                object[] Arreglo = (object[])pDataIN;
                return com.GenerarRMT(Arreglo);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] Arreglo = (object[])pDataIN;

                com.AsignaEmpresa(Arreglo);
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrIn = (object[])pDataIN;
                object[] arrOut;
                int Ret = com.EjecutarSQL(arrIn, out arrOut, out pStError);
                pDataOUT = arrOut;
                return Ret;
            }
            catch (FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry casts pDataIN again, because the arrIn from the try block is out of
                // scope in the catch block.
                object[] arrIn = (object[])pDataIN;
                object[] arrOut;
                int Ret = com.EjecutarSQL(arrIn, out arrOut, out pStError);
                pDataOUT = arrOut;
                return Ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arrIn = (object[])pDataIN;
                object[] arrOut;
                int Ret = com.EjecutarSQL(arrIn, out arrOut, out pStError);
                pDataOUT = arrOut;
                return Ret;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. The channel
        /// is not created here.
        /// </summary>
        public KNmIcche()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored address values, then replays the last login with
        /// g_data_in. A result of 1 is treated as a failed login and raised as a COMException with
        /// the returned error text. The contract is sessionful, so the new channel needs this login
        /// before a retried call. If no login was ever made, g_data_in is null and that null is
        /// what gets sent.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The address values are stored so InicializaServer can rebuild the channel after a
        /// failure. The previous channel, if any, is aborted. Call this before any other member.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is built, so InicializaServer can reuse
            // them even if construction below throws.
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort rather than Close, because the old channel may already be faulted, and Close
            // on a faulted WCF channel throws.
            if (com != null) ((IClientChannel)com).Abort();

            // Only the Channel of the ServiceWrapper is kept; the wrapper object itself is not
            // stored.
            com = new ServiceWrapper<IKNmIccheWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel would throw, so a faulted channel is aborted instead. A null
        /// channel, meaning Set_Appserver was never called, leaves nothing to release.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted) { ((IClientChannel)com).Abort(); return; }
                ((IClientChannel)com).Close();
            }
        }


    }
    /// <summary>
    /// Fixed-GUID COM interface declaring Set_Appserver and the custom operations, each mirrored by
    /// a public method of KNmIcche. Changing the member order or signatures changes the vtable that
    /// existing COM clients bind to.
    /// </summary>
    [ComVisible(true), Guid("E9C63050-04E9-4C54-A365-45D1B952940F")]
    public interface IKNmIcche
    {
        /// <summary>
        /// The two values are passed unchanged to ServiceWrapper to build the channel.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        /// <summary>
        /// Returns the service's DateTime. Every failure becomes a COMException, and no retry is
        /// made.
        /// </summary>
        DateTime BuscarFechaServidor( );
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// The only member of this interface whose method retries after both a communication
        /// failure and a timeout.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }

}

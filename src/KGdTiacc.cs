/*
 * Exposes a COM-creatable object that relays each call to a sessionful WCF service channel held in
 * com. It converts COM-style object arguments into the object[] shapes the contract expects and
 * turns most exceptions into a COMException. Set_Appserver must run first: com starts null, so any
 * forwarded call made before it fails with a NullReferenceException that surfaces as a
 * COMException. ProgramLogin records its input. When an IAppServer method other than AS_Execute
 * meets a CommunicationException, InicializaServer uses that saved input to rebuild the channel
 * from the saved host and port, log in again and let the method retry once. Dispose closes or
 * aborts whichever channel is current.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;

namespace KGdTiaccBD
{
    /// <summary>
    /// The fixed Guid is this interface's COM identity. The class below implements it, and each
    /// member forwards to the service operation of the same name.
    /// </summary>
    [Guid("80B81D48-9175-4363-BFB3-C13E86062CB4")]
    [ComVisible(true)]
    public interface IKGdTiacc
    {
        void Set_Appserver(string valueA, string valueB);

        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        Int32 Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua,
            String pStCodUsua, out object pDataOUT);

        Int32 GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    
    /// <summary>
    /// The Guid and ProgId give the class a stable COM identity. AutoDual also generates a class
    /// interface, so COM callers can reach every public method, including the IAppServer members
    /// that IKGdTiacc does not list.
    /// </summary>
    [Guid("7D8C797B-1A49-47F0-95C7-FFB240888720")]
    [ProgId("KGdTiaccBD.KGdTiacc")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KGdTiacc : IKGdTiacc, IAppServer, IDisposable
    {
        /// <summary>
        /// The live service channel. It is null until Set_Appserver runs and is replaced each time
        /// Set_Appserver runs. The casts to IClientChannel in Set_Appserver and Dispose rely on the
        /// object from ServiceWrapper's Channel also implementing that interface.
        /// </summary>
        KGdTiaccBD.ServiceReference.IKGdTiaccWCF com;
        /// <summary>
        /// Text appended for timeouts and for most dropped connections; it tells the user the idle
        /// time was exceeded and to log in again.
        /// </summary>
        private const string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KGdTiacc() { }

        #region "Métodos de Conexion IAppServer"

        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to open a
        /// replacement channel.
        /// </summary>
        private string g_host = null;
        private string g_port = null;

        /// <summary>
        /// Login input saved by ProgramLogin and replayed on reconnect; the two fields below only
        /// receive the results of that replayed login.
        /// </summary>
        private object g_data_in = null;
        private object g_data_out = null;
        private string g_Txterror = null;

        /// <summary>
        /// Rebuilds the connection after a dropped channel: Set_Appserver opens a new channel,
        /// which starts a new session because the contract requires sessions, and the saved login
        /// is repeated on it before the caller retries.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            int lRetorno = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // A non-zero code, including -1 from a login timeout, stops the reconnect with the
            // service's error text, so the caller's retry never runs.
            if (lRetorno != 0)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// The values are kept for InicializaServer. A new channel is created on every call, and it
        /// replaces the one held in com, which is aborted.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            if (com != null) ((IClientChannel)com).Abort();
            com = new ServiceWrapper<KGdTiaccBD.ServiceReference.IKGdTiaccWCF>(valueA, valueB).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objArray;
            // FaultException derives from CommunicationException, so it must be caught first. That
            // way server-side faults are reported with their own message and do not trigger a
            // reconnect. In this region, timeouts are reported as the type's full name plus the
            // idle message; AS_ApplyUpdates puts two spaces between them, and the other methods
            // put none.
            try
            {
                objArray = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is handed back to COM as DBNull.Value rather than null.
                return (objArray != null ? objArray : System.DBNull.Value);
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once. An exception thrown inside this catch block, from
                // InicializaServer or from the repeated call, is not handled by the sibling catch
                // clauses. It reaches the caller as it is, for example the COMException from a
                // refused login.
                InicializaServer();
                objArray = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (objArray != null ? objArray : System.DBNull.Value);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] paramsArray;
            object objArray;
            // The contract takes Params as object[], so the COM value is normalised before the try
            // and is not redone on retry. A null CommandText becomes "", DBNull is sent as {""},
            // and any other non-array is wrapped, so Params = 5 goes out as {5}.
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) { Params = ""; }

            if (Params is object[])
                paramsArray = (object[])Params;
            else
            {
                paramsArray = new object[1]; paramsArray[0] = Params;
            }

            try
            {
                objArray = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                // Params is reset to an empty string on return, so the caller never sees what the
                // service wrote back into paramsArray; RecsOut and OwnerData do flow back.
                Params = "";
                return objArray;
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                objArray = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return objArray;
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] paramsArray;
            // A non-DBNull Data is cast directly and never wrapped. The cast sits before the try,
            // so a value that is not an object[] raises InvalidCastException to the caller
            // unconverted.
            if (!(Data is System.DBNull))
                paramsArray = (object[])Data;
            else { paramsArray = new object[1]; paramsArray[0] = ""; }

            try { return this.com.AS_DataRequest(ProviderName, paramsArray); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, paramsArray);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }

        public object AS_GetProviderNames()
        {
            try { return this.com.AS_GetProviderNames(); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return this.com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            // Row goes to the service as it is, without the DBNull or array handling that
            // AS_GetRecords and AS_DataRequest apply.
            try { return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }

        /// <summary>
        /// The only IAppServer method here that does not reconnect. A dropped connection becomes a
        /// COMException with the channel's message, and the command is not sent again.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc) 
            { 
                throw new System.Runtime.InteropServices.COMException(com_exc.Message); 
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }


        #endregion

        #region "Métodos Propios"
        /// <summary>
        /// Returns the service's result code, or -1 when the call times out. A non-zero value is what
        /// makes InicializaServer abort a reconnect.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so even input from a login that fails
                // becomes what InicializaServer replays later.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input is reported as a COMException
                // carrying only the cast's message.
                object[] lArrData = (object[])p_data_in;
                object[] lDataOUT;
                // The service's code is returned unchanged. A timeout is caught below and returned
                // as -1, with p_data_out set to the integer 0 rather than an array and the timeout
                // text in p_txtError.
                int lRetVal = this.com.ProgramLogin(lArrData, out lDataOUT, out p_txtError);
                p_data_out = lDataOUT;
                return lRetVal;
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc) 
            {
                // No reconnect here: InicializaServer itself calls ProgramLogin, so retrying from
                // this method would re-enter it.
                throw new System.Runtime.InteropServices.COMException(com_exc.Message);
            }
            catch (System.TimeoutException exc) { p_data_out = 0; p_txtError = exc.Message; return -1; }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
        }

        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] lArrDataIN;
            // DBNull becomes {""}. Any other value is cast before the try, so a non-array raises
            // InvalidCastException to the caller unconverted.
            if ((pDataIN is System.DBNull))
            {
                lArrDataIN = new object[1];
                lArrDataIN[0] = "";
            }
            else
                lArrDataIN = (object[])pDataIN;

            try
            {
                object[] lDataOUT;
                Int32 lnRetVal = this.com.Generic(lArrDataIN, out lDataOUT);
                pDataOUT = lDataOUT;
                return lnRetVal;
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc) {
                // A dropped connection is not retried, and it is reported with only the exception
                // type and the idle message; the channel's own text is dropped.
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); }
        }


        public DateTime BuscarFechaServidor()
        {
            // Returns the service's DateTime unchanged. From here on, every error is reported as
            // the type name, two spaces, and either the idle message or the exception's message.
            try { return this.com.BuscarFechaServidor(); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc)
            {
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message); }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            // As in every method of this region, a dropped connection is not retried and surfaces
            // as a COMException.
            try { this.com.ActualizarSalidas(pStCodProg); }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc)
            {
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]. Because every failure path throws, pDataOUT is
                // only assigned when the call succeeds.
                object[] lArrPrograma = (object[])pArrPrograma;
                object[] lDataOUT;
                this.com.BuscarPathProgramaArreglo(lArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lDataOUT);
                pDataOUT = lDataOUT;
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc)
            {
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message); }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a wrong input type becomes a COMException naming
                // InvalidCastException instead of escaping raw.
                object[] lArrDataIN = (object[])pDataIN;
                return this.com.GenerarRMT(lArrDataIN);
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc) 
            {
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message); }
        }


        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Nothing comes back on success; failures are visible only as a thrown
                // COMException.
                object[] lArrDataIN = (object[])pDataIN;
                this.com.AsignaEmpresa(lArrDataIN);
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc) 
            { 
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message); }
        }
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                // Errors arrive two ways: the service can report through the return code and
                // pStError, while transport, timeout and cast failures arrive as a COMException
                // with no return value.
                object[] lArrDataIN = (object[])pDataIN;
                object[] lDataOUT;
                Int32 lnRetVal = this.com.EjecutarSQL(lArrDataIN, out lDataOUT, out pStError);
                pDataOUT = lDataOUT;
                return lnRetVal;
            }
            catch (System.ServiceModel.FaultException exc) { throw new System.Runtime.InteropServices.COMException(exc.Message); }
            catch (System.ServiceModel.CommunicationException com_exc) 
            { 
                throw new System.Runtime.InteropServices.COMException(com_exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tout) { throw new System.Runtime.InteropServices.COMException(tout.GetType().FullName + "  " + Message); }
            catch (System.Exception exc) { throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message); }
        }


        #endregion

        private void OnChannelFaulted(object sender, EventArgs e) { }

        #region "IDisposable Members"
        public void Dispose()
        {
            // With no channel opened, Dispose does nothing.
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead,
                // and any other state is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    } 
}

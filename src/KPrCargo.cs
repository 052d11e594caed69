/*
 * Exposes a session-based WCF service to COM clients by forwarding each call through one shared
 * channel and turning every failure into a COMException. Set_Appserver must run first, because it
 * builds the channel in com and stores the two values used to create it. ProgramLogin should run
 * next: it keeps its input so that InicializaServer can later rebuild the channel and log in
 * again. Six of the AS_ methods react to a CommunicationException by calling InicializaServer and
 * retrying the call once. All other methods wrap the error and throw at once. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
namespace KPrCargoBD {
    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using KactusDiscovery;
    using KPrCargoBD.ServiceReference;

    /// <summary>
    /// ProgId and Guid fix the identity under which COM clients create this class, so changing
    /// either breaks registered clients. AutoDual generates a class interface so that both
    /// late-bound and early-bound clients can reach every public member.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KPrCargoBD.KPrCargo"), Guid("D8851336-37D5-4DE7-A146-9A9177A1D422")]
    public class KPrCargo : IKPrCargo, global::Midas.IAppServer, IDisposable {
        /// <summary>
        /// Text added after the exception type name when a call times out. In most methods after
        /// the app-server region it is also used for communication failures.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Service channel, null until Set_Appserver runs. It is cast to IClientChannel to read its
        /// State and to Abort or Close it. A call made while it is null raises
        /// NullReferenceException, which the general catch wraps in a COMException.
        /// </summary>
        private IKPrCargoWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer. The output and error
        /// fields that follow are overwritten by that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Channel-creation values saved by Set_Appserver so that InicializaServer can rebuild the
        /// channel with the same settings.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        #region"AppServer"
        /// <summary>
        /// A null result from the service becomes DBNull.Value, which reaches COM callers as a null
        /// variant instead of an empty reference.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first.
            // Otherwise a server-side fault would trigger a reconnect and a repeated update.
            try
            {
                object v = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (v == null)
                    return DBNull.Value;
                return v;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Rebuilds the channel and logs in again before a single retry. Any exception from
                // InicializaServer or from the retried call is not caught here and reaches the
                // caller as thrown.
                InicializaServer();
                object v = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (v == null)
                    return DBNull.Value;
                return v;
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// For example, a call with a null CommandText and a DBNull Params sends an empty string
        /// and a one-element array holding an empty string. Whatever the service writes back into
        /// the array is not copied back to the caller.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] arrParams;
            // A scalar is wrapped in a one-element array because the service contract takes
            // object[] by ref.
            if (Params is object[])
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                object v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";//no retorno
                return v;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";//no retorno
                return v;
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParams;
            // Any value that is not DBNull must already be an object[]. This cast sits outside the
            // try, so a wrong type raises InvalidCastException unwrapped. DBNull becomes a
            // one-element array holding an empty string.
            if (!(Data is DBNull))
                arrParams = (object[])Data;
            else
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure here is not retried. It is
        /// reported with the exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region"métodos"
        /// <summary>
        /// Replays the stored Set_Appserver values and the stored login input, in that order,
        /// because the new channel starts a new session with no login. A non-zero login result is
        /// treated as failure, and the server's error text becomes the COMException message.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            int retorno = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (retorno != 0)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Each call replaces the channel. A later reconnect reuses these values, so they must
        /// describe a reachable service.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB) {
            this.g_valueA = valueA;
            this.g_valueB = valueB;
            // A fresh channel replaces the old one, which is aborted, as it may be broken. The
            // contract requires sessions, so server-side session state from the previous channel
            // does not carry over to the new one.
            var serviceWrapper = new ServiceWrapper<IKPrCargoWCF>(valueA, valueB);
            // On the first call there is no old channel to abort.
            if (com != null)
                ((IClientChannel)com).Abort();
            this.com = serviceWrapper.Channel;
        }

        /// <summary>
        /// Returns the service's status code unchanged; InicializaServer treats 0 as success. The
        /// input is stored before the call, so it is kept even if the login fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // Input that is not an object[] raises InvalidCastException, which the last catch
                // wraps. Every catch in this method passes only the exception message, without the
                // type name that other methods prepend.
                object[] arrData = (object[])p_data_in;
                object[] arrData1;
                int retorno = com.ProgramLogin(arrData, out arrData1, out p_txtError);
                p_data_out = arrData1;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)
                    throw new COMException(ex.Message);
                else
                    throw new COMException(ex.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes a one-element array holding an empty string. Any other input must
        /// be an object[]; this cast is outside the try, so a wrong type is not wrapped. A
        /// communication failure is not retried here.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrData;
            if (pDataIN is DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
                arrData = (object[])pDataIN;
            try
            {
                object[] arrData1;
                int retorno = com.Generic(arrData, out arrData1);
                pDataOUT = arrData1;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// This handler is empty, and nothing subscribes to it.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e) {
        }

        #region IDisposable
        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. Every
        /// other state is closed gracefully.
        /// </summary>
        public void Dispose() {
            if (com != null) {
                if (((IClientChannel)com).State == CommunicationState.Faulted) {
                    ((IClientChannel)com).Abort();
                } else {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the server's date and time as produced by the service. Failures are wrapped with
        /// the type name, two spaces, and the inactivity text or the exception message.
        /// </summary>
        public DateTime BuscarFechaServidor() {
            try {
                return com.BuscarFechaServidor();
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException timeout) {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the given program code to the service and returns nothing. It does not reconnect
        /// on failure.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg) {
            try {
                com.ActualizarSalidas(pStCodProg);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException timeout) {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so an input that is not an object[] becomes a COMException
        /// naming InvalidCastException. pDataOUT is set only when the service call returns
        /// normally.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
            try {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrData;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrData);
                pDataOUT = arrData;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException timeout) {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
                
        /// <summary>
        /// Returns the service's integer result unchanged. The input must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN) {
            try {
                object[] arrData = (object[])pDataIN;
                return com.GenerarRMT(arrData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException timeout) {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the array to the service and returns nothing. It does not retry on a
        /// communication failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN) {
            try {
                object[] arrData = (object[])pDataIN;                
                com.AsignaEmpresa(arrData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException timeout) {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The return code, the output array and the error text all come straight from the service.
        /// This method does not interpret them.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
            try {
                object[] arrData = (object[])pDataIN;
                object[] arrData1;
                int retorno = com.EjecutarSQL(arrData, out arrData1, out pStError);
                pDataOUT = arrData1;
                return retorno;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException timeout) {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
    /// <summary>
    /// COM interface for the login, channel set-up and custom calls. The AS_ members reach COM
    /// through the app-server interface that the class also implements.
    /// </summary>
    [ComVisible(true)]
    [Guid("C75C7AD6-9C09-4F39-BC8B-295850D11B4C")]
    public interface IKPrCargo
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }       
}

/*
 * Exposes a COM-visible object that forwards each call from a COM client to a WCF service channel.
 * It reshapes arguments such as DBNull or single values into the object arrays the contract
 * expects, and turns most failures into a COMException. Set_Appserver builds the channel from a
 * host and port, and ProgramLogin must follow so that its input is kept. When selected methods hit
 * a CommunicationException or TimeoutException, InicializaServer replays both steps on a new
 * channel and the call is resent once. Other methods report those errors using the inactivity text
 * in Message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;


namespace KNmTraptBD
{
    [Guid("1707FEBB-74DA-4256-A934-7602DB812BC1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true), ProgId("KNmTraptBD.KNmTrapt")]
    public class KNmTrapt : Midas.IAppServer, IDisposable, IKNmTrapt
    {
        /// <summary>
        /// WCF proxy that every member calls through. It stays null until Set_Appserver runs, and
        /// InicializaServer replaces it on reconnect.
        /// </summary>
        private ServiceReference.IKNmTraptWCF channel;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can replay the login on a
        /// new channel. It is stored before the service call, so even a failed login leaves it set.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address last given to Set_Appserver, reused by InicializaServer to rebuild the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Text placed after the exception type name when a timeout, or in some methods a
        /// communication failure, is reported without a retry. It tells the user the inactivity
        /// time was exceeded and to sign in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region Constructor

        /// <summary>
        /// Leaves channel null. Set_Appserver and then ProgramLogin must be called before any
        /// forwarding method, or the call fails on the null channel and surfaces as a COMException.
        /// </summary>
        public KNmTrapt()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays ProgramLogin with the
        /// stored input, because the contract requires a session and a new channel starts a new
        /// one. ProgramLogin reports connection failures by returning 1 rather than throwing, so
        /// that code is turned into a COMException carrying the error text. That exception stops
        /// the retry before the original call is resent.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #endregion
        #region IAppServer Members
        /// <summary>
        /// A null result from the service is handed back as DBNull.Value instead. A
        /// CommunicationException or TimeoutException triggers one reconnect and one resend.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object val;
            try
            {
                val= channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null)
                    return DBNull.Value;
                return val;
            }
            catch (FaultException FEx)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one. Otherwise a fault raised by the service would be treated
                // as a lost connection and the update resent.
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and resend once; an exception from these lines is not caught by the
                // sibling handlers and propagates as raised, not wrapped in a COMException.
                this.InicializaServer();
                val = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null)
                    return DBNull.Value;
                return val;
            }
            catch (TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so it needs its own handler to
                // get the same reconnect and resend.
                this.InicializaServer();
                val = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null)
                    return DBNull.Value;
                return val;
            }
            catch (Exception Ex)
            {
                // Any other exception, including a NullReferenceException from an unset channel,
                // becomes a COMException whose text is the full type name directly followed by the
                // message, with no space between.
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Normalizes COM arguments before the call. A null CommandText becomes an empty string,
        /// and Params becomes an object[] because the contract takes an array. For example, DBNull
        /// becomes "" and then the one-element array [""], a single value 5 becomes [5], and an
        /// existing object[] is passed as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";

            object[] paramsArray;
            if (Params is object[] && !(Params is System.DBNull))
                paramsArray = (object[])Params;
            else
            {
                paramsArray = new object[1];
                paramsArray[0] = Params;
            }
            object val;
            try
            {
                val = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string; the
                // array the service sends back through paramsArray is not copied into it.
                Params = "";
                return val;
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect and resend as AS_ApplyUpdates, reusing the already
                // normalized paramsArray.
                this.InicializaServer();
                val =  channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return val;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                val = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsArray, ref OwnerData);
                Params = "";
                return val;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull becomes the one-element array [""]. Any other
        /// value fails the cast, which sits outside the try, so it reaches the caller as
        /// InvalidCastException rather than COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray;
            if (!(Data is System.DBNull))
                dataArray = (object[])Data;
            else
            {
                dataArray = new object[1];
                dataArray[0] = "";
            }
            try
            {
                return channel.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                // Only a CommunicationException triggers reconnect and retry here. A timeout is
                // reported instead as the type name followed directly by the inactivity text, e.g.
                // "System.TimeoutException" then Message with no separator.
                this.InicializaServer();
                 return channel.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName +  this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// No argument conversion; same handling as AS_DataRequest, with one retry after reconnect
        /// on a communication failure and the inactivity text on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// OwnerData passes by reference to the service and back; error handling matches
        /// AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Row is passed as received, without the DBNull-to-array conversion used by
        /// AS_DataRequest; error handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ members, neither a communication failure nor a timeout reconnects.
        /// Both become a COMException, the communication one carrying only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException TEx)
            {
                throw new COMException(TEx.GetType().FullName + this.Message );
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message );
            }
        }



     #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel has to be aborted because Close on it throws; otherwise Close ends
        /// the session normally. Nothing happens when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (channel != null)
            {
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else
                   ((IClientChannel)channel).Close();
            }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Stores host and port for InicializaServer and replaces channel with the proxy a
        /// ServiceWrapper builds for that address.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            channel = new ServiceWrapper<KNmTraptBD.ServiceReference.IKNmTraptWCF>(host, port).Channel;
        }

        #endregion

        #region Metodos IKNmTrapt

        /// <summary>
        /// Saves p_data_in before calling so InicializaServer can replay it later. p_data_in must
        /// be an object[]; otherwise the cast fails inside the try and comes back as a COMException
        /// with only the exception message, no type name.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pdata;
                int val;
                val = channel.ProgramLogin((object[])p_data_in, out pdata, out p_txtError);
                p_data_out = pdata;
                return val;
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures do not throw. They return 1 with p_data_out set
                // to 0 and the exception message in p_txtError, and InicializaServer relies on
                // that return value.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes the one-element array [""]; anything else must be an object[],
        /// and this cast runs before the try, so a wrong type reaches the caller unwrapped.
        /// Communication failures and timeouts are not retried; both report the type name followed
        /// by the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;
            if (pDataIN is System.DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
            {
                dataIN = (object[])pDataIN;
            }
            try
            {
                object[] dataOUT;
                int val;
                val = channel.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return val;
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Like the wrappers that follow up to EjecutarSQL, no reconnect is attempted.
        /// Communication and timeout failures report the type name, two spaces and the inactivity
        /// text; other errors report the type name, two spaces and their own message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma is cast to object[] inside the try, so a wrong type comes back as a
        /// COMException naming InvalidCastException. The array returned by the service is passed
        /// out as a plain object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOUT;
                channel.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The object[] cast happens inside the try, here and in AsignaEmpresa, so a non-array
        /// input is reported as a COMException with the type name and message.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return channel.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {

                channel.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on a communication failure or a timeout, as
        /// AS_ApplyUpdates does, repeating the pDataIN cast for the retry. A non-array pDataIN
        /// fails inside the try and is reported as the type name, two spaces and the message.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] dataOUT;
            int val;
            try
            {
                val = channel.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return val;
            }
            catch (FaultException FEx)
            {
                throw new COMException(FEx.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                val = channel.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return val;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                val = channel.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return val;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region Event Channels
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion
    }
}

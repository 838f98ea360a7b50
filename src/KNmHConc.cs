/*
 * Exposes a remote WCF service to COM clients: each IKNmHConc and Midas.IAppServer call is
 * forwarded to the channel held in com, with COM variants cast or wrapped into the object[] the
 * channel's contract expects. Set_Appserver must run first, since it builds that channel;
 * ProgramLogin then logs in and keeps its input so the session can be rebuilt. Errors caught
 * around each forwarded call are rethrown as COMException: service faults keep just their message,
 * and other errors get the exception type name in front. On a dropped channel, several methods
 * call InicializaServer to reconnect and log in again, then repeat the call once, while the rest
 * report the inactivity message.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KactusDiscovery;
using KNmHConcBD.ServiceReference;
using System.Runtime.InteropServices;

namespace KNmHConcBD
{
    [ComVisible(true)]
    [Guid("C5B9AD1B-662C-42A7-A441-5DD43FFBDEF8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmHConcBD.KNmHConc")]
    public class KNmHConc : IKNmHConc, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The WCF client channel every call goes through. It stays null until Set_Appserver runs,
        /// so a call made earlier fails with a NullReferenceException, which the method's general
        /// catch turns into a COMException.
        /// </summary>
        private IKNmHConcWCF com;
        /// <summary>
        /// Appended to the exception type name when a dropped session is not retried. For example,
        /// "System.TimeoutException" + MensajeInactividad, or with "  " between them in the later methods.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;

        private String g_Servidor;
        private String g_Puerto;

        public KNmHConc()
        {
        }

        /// <summary>
        /// Called only from catch blocks, so anything it throws, its own COMException included,
        /// leaves the calling method as it is, since the later catch clauses of that same try do
        /// not cover code running inside a catch.
        /// </summary>
        private void InicializaServer()
        {
            // Reconnection depends on Set_Appserver and ProgramLogin having run once before,
            // because it rebuilds the channel from the stored g_Servidor/g_Puerto and logs in again
            // with the last g_data_in. Only a login result of 1 counts as failure here.
            // ProgramLogin turns communication and timeout errors into a result of 1 as well, so
            // those throw at this point too.
            Set_Appserver(g_Servidor, g_Puerto);
            // The output lands in g_data_out rather than going back to the caller, so a COM client
            // never sees the result of this second login.
            if ( ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region IAppServer Members

        /// <summary>
        /// Reconnects and retries once on both communication errors and timeouts, and each retry
        /// repeats the null-to-DBNull mapping of the first attempt.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
            ref object OwnerData)
        {
            try
            {
                object resultApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,
                    ref OwnerData);

                // A null result becomes DBNull.Value, which COM interop marshals as a null variant
                // (VT_NULL) instead of an empty one (VT_EMPTY).
                if (resultApplyUpdates == null)
                {
                    return DBNull.Value;
                }

                return resultApplyUpdates;
            }
            catch (FaultException e)
            {
                // This clause must stay ahead of the CommunicationException one, because
                // FaultException derives from CommunicationException; placed below it, a fault
                // returned by the service would trigger a reconnect and a repeated call instead of
                // being reported.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                // An exception from this repeated call is not caught again and reaches the COM
                // client unwrapped, not as a COMException.
                object resultApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,
                    ref OwnerData);

                if (resultApplyUpdates == null)
                {
                    return DBNull.Value;
                }
                return resultApplyUpdates;
            }
            catch (TimeoutException)
            {
                // ***Cuando se cierra por inactividad
                // ***No entraba a Communication Exception sino en ésta debido al timeout
                InicializaServer();

                // TimeoutException does not derive from CommunicationException, so it needs its
                // own clause to get the same reconnect and retry.
                object resultApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,
                    ref OwnerData);

                if (resultApplyUpdates == null)
                {
                    return DBNull.Value;
                }

                return resultApplyUpdates;
            }
            catch (Exception e)
            {
                // ***Se le agrega el Tipo de Error
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// The channel takes Params as object[], while a COM client may pass DBNull, a single value
        /// or an array, so the arguments are normalised before the first call and reused unchanged
        /// by the retries.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
            ref object Params, ref object OwnerData)
        {

            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            object[] _Params;

            // An object[] is sent as it is and anything else is wrapped in a one-element array:
            // Params = 5 goes out as {5}, and DBNull, already changed to "" above, as {""}.
            if ((Params is object[]) && (!(Params is DBNull)))
            {
                _Params = ((object[])Params);
            }
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }
            
            
            try
            {
                object resultGetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                    ref _Params, ref OwnerData);

                // The caller's Params is set to "" after the call, so the COM client gets back
                // neither the array it sent nor whatever the service returned in _Params.
                Params = "";

                return resultGetRecords;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                // The retry sends the same _Params array as the failed attempt and resets Params
                // the same way.
                object resultGetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                    ref _Params, ref OwnerData);
                Params = "";

                return resultGetRecords;
            }
            catch (TimeoutException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                object resultGetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,
                    ref _Params, ref OwnerData);
                Params = "";

                return resultGetRecords;
            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator, so an InvalidCastException
                // reads "System.InvalidCastException" immediately followed by its message text.
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Reconnects and retries only after a communication error; a timeout is reported with the
        /// inactivity message and no reconnect.
        /// </summary>
        public object
            AS_DataRequest(string ProviderName, object Data)
        {

            object[] _Data;

            // These casts run before the try, so Data that is neither DBNull nor an object[]
            // throws InvalidCastException straight to the caller instead of a COMException; a null
            // Data casts to a null array and is forwarded as null.
            if (!(Data is DBNull))
            {
                _Data = ((object[])Data);
            }
            else
            {
                _Data = new object[1];
                _Data[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Handles errors like AS_DataRequest: reconnect and retry after a communication error,
        /// inactivity message after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Row is forwarded as it arrives, without the DBNull replacement that AS_DataRequest
        /// applies to Data.
        /// </summary>
        public object AS_RowRequest(string ProviderName,
                                           object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Of the IAppServer methods here, the only one that never reconnects: a communication
        /// error is reported with its own message and a timeout with the inactivity message. Params
        /// is forwarded without the normalisation AS_GetRecords applies.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }
        #endregion IAppServer Members

        #region IKNmHConc Members

        /// <summary>
        /// Stores both values so InicializaServer can rebuild the channel later. Each call releases
        /// the current channel in com, as Dispose does, and replaces it.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            // On the first call com is still null and Dispose does nothing.
            Dispose();
            g_Servidor = servidor;
            g_Puerto = puerto;
            // Only the channel is kept from the wrapper; Dispose later casts it to IClientChannel
            // to close or abort it.
            com = new ServiceWrapper<IKNmHConcWCF>(servidor, puerto).Channel;
        }

        private void
            OnChannelFaulted(object sender, EventArgs e)
        {
        }



        #endregion



        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because WCF's Close throws on a faulted channel; any other
        /// state gets a graceful Close. com is not reset to null, so the same channel object is
        /// checked again on a later call.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// The service's result is returned unchanged; within this class only InicializaServer
        /// inspects it, treating 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so input that fails either still becomes
                // what a later reconnect logs in with.
                g_data_in = p_data_in;
                object[] dataIN = ((object[])p_data_in);
                object[] dataOUT;

                int resultado = com.ProgramLogin(dataIN, out dataOUT, out p_txtError);
                p_data_out = dataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // p_data_out becomes the boxed integer 0 rather than an array, so a caller must
                // check the result before treating the output as an array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                // General errors carry only the message here, without the type name the other
                // methods put in front.
                throw new COMException((e.Message));
            }
        }

        /// <summary>
        /// Never reconnects: communication errors and timeouts both become the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;

            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
            {
                // This cast runs before the try, so input that is not an object[] throws
                // InvalidCastException to the caller instead of a COMException.
                dataIN = ((object[])pDataIN);
                // Aunque se haya creado el arreglo dentro del datain con  new object[1]
                // al enviar un elemento null, se debe necesariamente inicializar a ""
                // De lo contrarios signa prediciendo null reference
                // Stack Trace:    at KactusMidas_ElementosProgramas.Servicio.ProcedeProgram(Object[] pArrDatain)
            }

            try
            {
                object[] dataOUT;

                int resultado = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Like every method after it except EjecutarSQL, this one never reconnects, and a
        /// communication error and a timeout produce the same inactivity message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + "  " + e.Message));
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + "  " + e.Message));
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Here the cast sits inside the try, so input that is not an object[], DBNull
                // included, is reported as a COMException beginning with
                // "System.InvalidCastException".
                object[] dataIN = ((object[])pArrPrograma);
                object[] dataOUT;

                com.BuscarPathProgramaArreglo(dataIN, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + "  " + e.Message));
            }
        }

        /// <summary>
        /// The cast is inside the try, as in BuscarPathProgramaArreglo, and the service's integer
        /// result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIN = ((object[])pDataIN);
                return com.GenerarRMT(dataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + "  " + e.Message));
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A null pDataIN casts to a null array and is forwarded as null, since nothing in
                // this method checks it first.
                object[] dataIN = ((object[])pDataIN);
                com.AsignaEmpresa(dataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + "  " + e.Message));
            }
        }

        /// <summary>
        /// Reconnects and retries once on both communication errors and timeouts, as
        /// AS_ApplyUpdates does, and the retry fills pDataOUT and pStError from the repeated call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIN = ((object[])pDataIN);
                object[] dataOUT;

                int resultado = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // ***Cuando se cierra por inactividad
                InicializaServer();

                // pDataIN is cast again because dataIN belongs to the try block's scope; this cast
                // cannot fail here, since a failed cast in the try goes to the general catch
                // instead.
                object[] dataIN = ((object[])pDataIN);
                object[] dataOUT;

                int resultado = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] dataIN = ((object[])pDataIN);
                object[] dataOUT;

                int resultado = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType().FullName + "  " + e.Message));
            }
        }
    }
}

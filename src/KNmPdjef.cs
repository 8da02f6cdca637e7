/*
 * Exposes a remote WCF service to COM clients. Each member takes COM-style object arguments, turns
 * them into the object[] the IKNmPdjefWCF contract expects, forwards the call on the channel in
 * com, and passes results back through return values and out or ref parameters. Set_Appserver must
 * run first to create the channel, and ProgramLogin next, because it saves the login data that
 * InicializaServer replays. The contract requires a session, so after a connection failure or
 * timeout some members call InicializaServer to build a new channel, log in again and repeat the
 * call once. Caught failures that are not retried are rethrown as COMException, except in
 * ProgramLogin, which returns 1 for connection failures and timeouts.
 */
using System;
using System.Runtime.InteropServices;
using System.Data.Common;
using KNmPdjefBD.ServiceReference;

namespace KNmPdjefBD
{
    [ComVisibleAttribute(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual), ProgId("KNmPdjefBD.KNmPdjef"), GuidAttribute("4082F114-ECF0-44C8-A012-77C040784D69")]
    public class KNmPdjef : IAppServerClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel every member calls through. It is null until Set_Appserver runs, and each
        /// Set_Appserver call replaces it, including the calls InicializaServer makes.
        /// </summary>
        IKNmPdjefWCF com;
        /// <summary>
        /// Text shown to COM callers for connection failures and timeouts, appended to the
        /// exception's full type name. In the AS_ members and Generic it follows the type name
        /// directly, as in "System.TimeoutException" + Message. From BuscarFechaServidor on, two
        /// spaces separate them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        //Datos para inicializar el servidor cuando se reciben excepciones
        object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the outputs of the login that InicializaServer
        /// repeats. g_Txterror becomes the exception text when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Set_Appserver stores these, and InicializaServer reads them to rebuild the channel to
        /// the same endpoint. They stay null until Set_Appserver has run.
        /// </summary>
        string g_host;
        string g_port;
        
        /// <summary>
        /// Forwards the update. On a CommunicationException or TimeoutException it reconnects
        /// through InicializaServer and retries once. FaultException derives from
        /// CommunicationException, so its catch must stay first. Otherwise a fault reported by the
        /// service would trigger a reconnect and apply the same delta a second time.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value. COM interop marshals DBNull as a Null
                // variant, so the caller sees Null rather than Empty.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {
                // The retry runs inside the catch block, so an exception it throws is not caught
                // by the clauses below and reaches the caller unwrapped. A failed re-login stops
                // here with the COMException from InicializaServer, and the retry never runs.
                InicializaServer();
                
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException timeoutException)
            {
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (Exception ex)
            {
                // Any other exception becomes a COMException whose text is the full type name
                // followed directly by the message, e.g. "System.InvalidCastException" + message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
       
         /// <summary>
         /// Normalises the COM arguments into the shapes the contract takes, then forwards. It
         /// reconnects and retries once on connection failure or timeout, like AS_ApplyUpdates.
         /// </summary>
         public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
                                     int Options,string CommandText,
                                     ref object Params, ref object OwnerData)
        {
            object[] ordenParametros;
            object result;


            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // DBNull Params becomes "", which, like any other non-array value, is then wrapped in
            // a one-element array. DBNull gives [""], 5 gives [5], and an object[] is passed
            // unchanged.
            if (Params is System.DBNull)
                Params = "";


            if (!(Params is object[]) || Params is System.DBNull)
            {
                ordenParametros = new object[1];
                ordenParametros[0] = Params;
            }
            else
                ordenParametros = (object[])Params;

            try
            {

                result = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                  Options, CommandText,
                                                  ref ordenParametros, ref OwnerData);
                // On success the caller's Params comes back as "". The array the service may have
                // changed by ref is not copied back, though OwnerData is.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {
                InicializaServer();
                result  = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                  Options, CommandText,
                                                  ref ordenParametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException timeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                                                Options, CommandText,
                                                ref ordenParametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

         /// <summary>
         /// Data must be an object[] or DBNull, and DBNull is sent as [""]. The cast runs before
         /// the try, so any other value raises InvalidCastException directly instead of a
         /// COMException.
         /// </summary>
         public object AS_DataRequest(string ProviderName, object Data)
         {
             object[] ordenParametros;
             if (!(Data is DBNull))
                 ordenParametros = (object[])Data;
             else
             {
                 ordenParametros = new object[1];
                 ordenParametros[0] = "";
             }

             try
            {
              
                return  com.AS_DataRequest(ProviderName, ordenParametros);
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {
                // Only connection failures are retried here. A timeout is reported with Message
                // and no reconnect. AS_GetProviderNames, AS_GetParams and AS_RowRequest follow the
                // same pattern.
                InicializaServer();
                return  com.AS_DataRequest(ProviderName, ordenParametros);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
         }

         public object AS_GetProviderNames()
         {
             try
             {
                 return com.AS_GetProviderNames();
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 InicializaServer();
                return com.AS_GetProviderNames();
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
             }
         }

         public object AS_GetParams(string ProviderName, ref object OwnerData)
         {
             try
             {
               return  com.AS_GetParams(ProviderName, ref OwnerData);
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
             }
         }

         public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
         {
             try
             {
               return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
             }
         }

         /// <summary>
         /// Never reconnects. A connection failure becomes a COMException carrying that exception's
         /// own message. On success Params and OwnerData come back as the service set them by ref.
         /// </summary>
         public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
         {
             try
             {
               com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
             }
         }



        #region Metodos de la Factory
         /// <summary>
         /// The login data is saved before the cast and before the call. InicializaServer therefore
         /// replays the most recent input, even when that login failed.
         /// </summary>
         public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                //GUARDA LOS DATOS PARA INICIALIZAR EL SERVIDOR
                 g_data_in = p_data_in;
                object[] parametrosIn;
                object[] parametrosOut;
                int resultado;
                    parametrosIn = (object[])p_data_in;

                    // The service's result code is returned unchanged. Only 1 has a meaning that
                    // the code here relies on, through InicializaServer.
                    resultado = com.ProgramLogin(parametrosIn, out parametrosOut, out p_txtError);
                    p_data_out = parametrosOut;

                    return resultado;

            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {

                // Connection and timeout failures do not throw here. The caller gets 1, as for a
                // refused login, p_data_out set to 0, and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = communicationException.Message;
                return 1;
                            }
            catch (TimeoutException timeoutException)
            {
                p_data_out = 0;
                p_txtError = timeoutException.Message;

                return 1;
            }
            catch (Exception ex)
            {
                // Unlike the other members, this wraps only the message, without the exception
                // type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }

         /// <summary>
         /// DBNull input is sent as [""]. Like AS_DataRequest, the cast runs outside the try, so a
         /// value that is neither DBNull nor an object[] raises InvalidCastException directly. No
         /// failure here triggers a reconnect.
         /// </summary>
         public int Generic(object pDataIN, out object pDataOUT)
         {
            object[] parametrosIn;
            object[] parametrosOut;
           int resultado;
            if (pDataIN is DBNull)
            {
                parametrosIn = new object[1];
                parametrosIn[0] = "";
            }
            else
               
                    parametrosIn = (object[])pDataIN;

            try
            {
                resultado = com.Generic(parametrosIn, out parametrosOut);
                pDataOUT = parametrosOut;

                return resultado;
            }
            catch (System.ServiceModel.FaultException faultException)
            {
                throw new System.Runtime.InteropServices.COMException(faultException.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {
                throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
         }

         /// <summary>
         /// This member and the ones after it down to ActualizaDesiTerminadas never reconnect. They
         /// report connection failures and timeouts as the type name, two spaces and Message.
         /// </summary>
         public DateTime BuscarFechaServidor()
         {
             try
             {

                 return com.BuscarFechaServidor();
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         public void ActualizarSalidas(string pStCodProg)
         {
             try
             {
                 com.ActualizarSalidas(pStCodProg);
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         /// <summary>
         /// The cast sits inside the try, so a non-array argument such as a string reaches the
         /// caller as a COMException with text "System.InvalidCastException  " followed by the cast
         /// error message.
         /// </summary>
         public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
         {
             try
             {
                 
                     object[] parametrosIn = (object[])pArrPrograma;
                 object[]parametrosOut;
                 com.BuscarPathProgramaArreglo(parametrosIn, pStParams, pStTipUsua, pStCodUsua, out parametrosOut);
                 pDataOUT = parametrosOut;
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         public int GenerarRMT(object pDataIN)
         {
             try
             {
                 object[] parametrosIn = (object[])pDataIN;
                 return com.GenerarRMT(parametrosIn);
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         public void AsignaEmpresa(object pDataIN) 
         {
             try
             {
                 object[] parametrosIn = (object[])pDataIN;
                 com.AsignaEmpresa(parametrosIn);
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         /// <summary>
         /// Retries once after reconnecting on a connection failure or timeout, like
         /// AS_ApplyUpdates. The input is cast again for the retry because the first cast happened
         /// inside the try.
         /// </summary>
         public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
         {
             object[] parametrosIn;
             object[] parametrosOut;
             int result;

             try
             {
                  parametrosIn = (object[])pDataIN;
                 result = com.EjecutarSQL(parametrosIn, out parametrosOut, out pStError);
                 pDataOUT = parametrosOut;
                 return result;
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 InicializaServer();
                 parametrosIn = (object[])pDataIN;
                 result = com.EjecutarSQL(parametrosIn, out parametrosOut, out pStError);
                 pDataOUT = parametrosOut;
                 return result;
             }
             catch (TimeoutException timeoutException)
             {
                 InicializaServer();
                 parametrosIn = (object[])pDataIN;
                 result = com.EjecutarSQL(parametrosIn, out parametrosOut, out pStError);
                 pDataOUT = parametrosOut;

                 return result;
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName  + "  " + ex.Message);
             }
          }

         /// <summary>
         /// The service's result is returned as is, with none of the null-to-DBNull mapping
         /// AS_ApplyUpdates does.
         /// </summary>
         public object CrearNovedades(object pParametrosIn, out object pParametrosOut)
         {
             try
             {
                 object[] parametrosIn = (object[])pParametrosIn;
                 object[] parametrosOut;

                 object result = com.CrearNovedades(parametrosIn, out parametrosOut);
                 pParametrosOut = parametrosOut;
                 return result;
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
         }

         /// <summary>
         /// Only the input array is sent by ref. Changes the service makes to it are copied back
         /// into PdataIn.
         /// </summary>
         public object ActualizaDesiTerminadas(ref object PdataIn, out object pDataOtu, out string pError)
         {
             try
             {
                 object[] parametrosIn = (object[])PdataIn;
                 object[] parametrosOut;

                 object result = com.ActualizaDesiTerminadas(ref parametrosIn, out parametrosOut, out pError);
                 PdataIn = parametrosIn;
                 pDataOtu = parametrosOut;
                 return result;
             }
             catch (System.ServiceModel.FaultException faultException)
             {
                 throw new System.Runtime.InteropServices.COMException(faultException.Message);
             }
             catch (System.ServiceModel.CommunicationException communicationException)
             {
                 throw new System.Runtime.InteropServices.COMException(communicationException.GetType().FullName + "  " + Message);
             }
             catch (TimeoutException timeoutException)
             {
                 throw new System.Runtime.InteropServices.COMException(timeoutException.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
             }
             
         }

        /// <summary>
        /// Requires that Set_Appserver and ProgramLogin have already run, so that host, port and
        /// login data are stored. The channel is rebuilt first so that the repeated login travels
        /// on the new session, which the retrying caller then uses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A login result of 1, also given for a connection failure or timeout, throws with
            // the error text. Any other result lets the caller go on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);  
        }

        /// <summary>
        /// The connection values are stored so the channel can be rebuilt after a failure. Each
        /// call aborts the channel in com, if any, and replaces it with a new one.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();

            // Abort is used on the old channel because, unlike Close, it does not throw when the
            // channel is faulted, which is the usual state after the failures that lead here.
            com = new KactusDiscovery.ServiceWrapper<IKNmPdjefWCF>(host, port).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted and any other is
        /// closed normally. com is not cleared, so calls made after Dispose go to the closed
        /// channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
        #endregion Metodos de la Factory

    }
}

/*
 * Exposes a remote application service to COM clients by forwarding each call over a WCF channel
 * and turning failures into COMException. Set_Appserver must run first, because it stores the host
 * and port and builds the channel in com that the other methods use. ProgramLogin keeps its input
 * in g_data_in so that InicializaServer can rebuild the channel and log in again with the same
 * data. Several data methods and EjecutarSQL then retry their call once after a communication
 * failure, and some also after a timeout. The remaining methods report such failures with the
 * inactivity text in Message.
 */
using System;
using System.Runtime.InteropServices;
using ValreviaDiscovery;
using KNmPasunBD.ServiceReference;

namespace KNmPasunBD
{
    /// <summary>
    /// AutoDual exposes the class's own members to COM as a dual interface alongside IKNmPasun, and
    /// the ProgId lets late-bound clients create it by name.
    /// </summary>
    [ComVisible(true)]
    [Guid("BF7FB5B9-C6D0-4117-9572-3BE4FC439E3D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPasunBD.KNmPasun")]
    public class KNmPasun : IKNmPasun, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name in COMExceptions raised for communication or timeout
        /// failures that are not retried, so the caller is told to sign in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        IAppServerService com = null;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer on reconnect;
        /// g_data_out and g_Txterror receive that replayed login's outputs.
        /// </summary>
        Object g_data_in = null;
        Object g_data_out = null;
        string g_Txterror = null;

        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        string g_host = null;
        string g_port = null;
        /// <summary>
        /// Leaves com null, so a service method called before Set_Appserver fails with a
        /// NullReferenceException, which the generic catch wraps in a COMException.
        /// </summary>
        public KNmPasun()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port and repeats the last login. A login
        /// result of 1, which ProgramLogin also returns for communication or timeout failures,
        /// becomes a COMException carrying the error text, so a caller's retry never runs on a
        /// channel whose login failed.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// The host and port are stored before the channel is built, so that later reconnects can
        /// repeat this step; each call puts a new channel in com.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            com = new ServiceWrapper<IAppServerService>(host, port).Channel;
        }
        #region Midas

        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            Object res, res1, res2;
            try
            {
                // ErrorCount and OwnerData come from whichever attempt completes, and a null
                // result becomes DBNull.Value on all three return paths.
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return res;
                }
            }
            catch (System.ServiceModel.FaultException fex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the communication handler, or service faults would trigger a reconnect
                // and retry.
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The reconnect and retry run inside the catch, so an exception from them skips
                // the sibling handlers and reaches the caller unwrapped.
                InicializaServer();
                res1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res1 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return res1;
                }
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same single reconnect and retry as communication failures here.
                InicializaServer();
                res2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res2 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return res2;
                }
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // Params is normalized to an array. DBNull becomes {""}, an Object[] is passed as is,
            // and any other value is wrapped alone, so Params = 5 is sent as {5}.
            if (Params is System.DBNull)
                Params = "";
            Object[] extra;
            if (Params is System.Object[] && !(Params is System.DBNull))
                extra = (Object[])Params;
            else
            {
                extra = new object[1];
                extra[0] = Params;
            }
            Object res, res2, res3;
            try
            {
                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref extra, ref OwnerData);
                // The extra array the service hands back by ref is copied back to the caller's Params.
                Params = extra;
                return res;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry sends the same extra array, then copies it back to Params as the first
                // attempt does.
                InicializaServer();
                res2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref extra, ref OwnerData);
                Params = extra;
                return res2;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                res3 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref extra, ref OwnerData);
                Params = extra;
                return res3;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            Object[] dt;
            // DBNull becomes the one-element array {""}, and any other value must already be an
            // object array. This cast runs before the try, so a non-array Data reaches the caller
            // as InvalidCastException rather than COMException.
            if (!(Data is System.DBNull))
                dt = (Object[])Data;
            else
            {
                dt = new Object[1];
                dt[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dt);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures are retried here. A timeout is reported with the
                // inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dt);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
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
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and logs in again, then asks once more; the timeout handler below
                // does not retry.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After the reconnect, OwnerData is passed by ref again, so the caller sees the
                // value set by the retry.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect and retry as the other data methods, with Row and
                // RequestType resent unchanged.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                // No reconnect here. Communication failures and timeouts both surface as
                // COMException, the former with the channel's own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
          
            try
            {
                // Stored before the cast so that InicializaServer can replay exactly this input
                // after a reconnect, even when this login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the last handler turns
                // into a COMException holding only its message.
                Object[] puente = (Object[])p_data_in;
                Object[] vectorDatos;
                // The service's result is returned unchanged, and InicializaServer treats 1 as a
                // failed login.
                int result = com.ProgramLogin(puente, out vectorDatos, out p_txtError);
                p_data_out = vectorDatos;
                return result;


            }
            catch (System.ServiceModel.FaultException fex)
            {
                // Service faults are raised directly rather than reported through the return code.
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Communication and timeout failures do not throw here. They return 1, a failed
                // login, with the exception text in p_txtError, so InicializaServer raises it.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 1;
            }
            catch (System.TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
            }

        public int Generic(object pDataIN, out  Object pDataOUT)
        {
            Object[] datoAux;
            // DBNull is sent as {""}, and otherwise the input must be an object array. This cast
            // sits outside the try, so a wrong type escapes as InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                datoAux = new object[1];
                datoAux[0] = "";
            }
            else
                datoAux = (Object[])pDataIN;
            try
            {
                Object[] vectorDatos;
                int count = com.Generic(datoAux, out vectorDatos);
                pDataOUT = vectorDatos;
                return count;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // No reconnect. Communication failures and timeouts both report the inactivity
                // text after the exception type name.
                throw new COMException(cex.GetType().FullName + Message); 
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Here and in the methods below, messages separate the type name from the text
                // with two spaces.
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument becomes a COMException
                // naming InvalidCastException.
                Object[] ArrPrograma = (Object[])pArrPrograma;
                Object[] vectorDatos;
                com.BuscarPathProgramaArreglo(ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vectorDatos);
                pDataOUT = vectorDatos;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array input falls to the last handler and becomes a COMException with its
                // type name.
                Object[] datoAux = (Object[])pDataIN;
                return com.GenerarRMT(datoAux);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Same cast rule as GenerarRMT. A non-array input surfaces as a COMException.
                Object[] datoAux = (Object[])pDataIN;
               com.AsignaEmpresa(datoAux);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A non-array input fails here and falls to the last handler, becoming a
                // COMException with the type name.
                Object[] datoAux = (Object[])pDataIN;
                Object[] vectorDatos;
                int count = com.EjecutarSQL(datoAux, out vectorDatos, out pStError);

                pDataOUT = vectorDatos;
                return count;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After reconnecting, the cast and call are repeated once, so pDataOUT and
                // pStError then come from the retry.
                InicializaServer();
                Object[] datoAux = (Object[])pDataIN;
                Object[] vectorDatos;
                int count = com.EjecutarSQL(datoAux, out vectorDatos, out pStError);

                pDataOUT = vectorDatos;
                return count;
            }
            catch (System.TimeoutException)
            {
                // Timeouts get the same reconnect and single retry.
                InicializaServer();
                Object[] datoAux = (Object[])pDataIN;
                Object[] vectorDatos;
                int count = com.EjecutarSQL(datoAux, out vectorDatos, out pStError);

                pDataOUT = vectorDatos;
                return count;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void Dispose()
        {
            // com is null when Set_Appserver was never called, and then nothing is released.
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted.
                // Otherwise Close ends the session in an orderly way.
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

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
    }
}

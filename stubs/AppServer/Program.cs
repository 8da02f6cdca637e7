// Stand-in for the application server: hosts IKNmPdjefWCF on net.tcp so that KNmPdjef can run.
// Every answer is computed from the call; there is no database behind it.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmPdjefBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// The host keeps what the server holds across sessions: the idle limit, the number of
    /// accepted logins and the MIDAS providers with their records.
    /// </summary>
    public class AppServerHost : ServiceHost
    {
        public readonly TimeSpan IdleLimit;
        public int Logins;
        public readonly Dictionary<string, List<byte[]>> Providers = new Dictionary<string, List<byte[]>>();

        AppServerHost(int idleSeconds) : base(typeof(AppService))
        {
            IdleLimit = TimeSpan.FromSeconds(idleSeconds);
        }

        /// <summary>
        /// Opens net.tcp://localhost:{port}/IKNmPdjefWCF and returns the open host.
        /// </summary>
        public static AppServerHost Open(int port, int idleSeconds)
        {
            var host = new AppServerHost(idleSeconds);
            host.AddServiceEndpoint(typeof(IKNmPdjefWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + port + "/" + typeof(IKNmPdjefWCF).Name);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]), int.Parse(args[1]));
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/IKNmPdjefWCF; Enter stops it.");
            // Started in the background (no terminal, or another process group holds it), reading
            // the console would stop the process, so it serves until it is stopped.
            if (tcgetpgrp(0) != getpgrp() || Console.ReadLine() == null)
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            host.Close();
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int tcgetpgrp(int fd);

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int getpgrp();
    }

    /// <summary>
    /// One instance per session. A call that comes after the session has been idle longer than
    /// the host's limit is not answered: the session channel is aborted, as the real server does.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppService : IKNmPdjefWCF
    {
        object company = "";
        DateTime lastCall = DateTime.Now;

        static AppServerHost Server
        {
            get { return (AppServerHost)OperationContext.Current.Host; }
        }

        void Call(string operation, params object[] inputs)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", Array.ConvertAll(inputs, Show)) + ")");
            if (DateTime.Now - lastCall > Server.IdleLimit)
            {
                OperationContext.Current.Channel.Abort();
                throw new CommunicationObjectAbortedException("Session idle for longer than " + Server.IdleLimit);
            }
            lastCall = DateTime.Now;
        }

        static string Show(object value)
        {
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            if (value is object[])
                return "[" + string.Join(", ", Array.ConvertAll((object[])value, Show)) + "]";
            return value == null ? "null" : value.ToString();
        }

        static List<byte[]> Provider(string name)
        {
            List<byte[]> records;
            lock (Server.Providers)
                if (Server.Providers.TryGetValue(name, out records))
                    return records;
            throw new FaultException("Provider " + name + " is not held by the server");
        }

        /// <summary>
        /// Unlike a DataSnap provider, which applies the delta to its database and raises for a
        /// provider it does not export, this stub appends the delta bytes as one more record of the
        /// provider, creates the provider on first use, always reports zero errors and returns
        /// null.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Server.Providers)
            {
                if (!Server.Providers.ContainsKey(ProviderName))
                    Server.Providers[ProviderName] = new List<byte[]>();
                Server.Providers[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            var records = Provider(ProviderName);
            var joined = new List<byte>();
            lock (Server.Providers)
            {
                RecsOut = Count == -1 ? records.Count : Math.Min(Count, records.Count);
                for (int i = 0; i < RecsOut; i++)
                    joined.AddRange(records[i]);
            }
            return joined.ToArray();
        }

        /// <summary>
        /// A DataSnap server passes Data to the provider's data-request handler, but this stub only
        /// checks that the provider is held and returns the items joined with commas.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return string.Join(",", Data);
        }

        /// <summary>
        /// DataSnap returns the provider names as a variant array of strings, but this stub returns
        /// them as one comma-joined string.
        /// </summary>
        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Server.Providers)
                return string.Join(",", Server.Providers.Keys);
        }

        /// <summary>
        /// A DataSnap provider returns its parameter values here, but this stub returns the
        /// provider's record count.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return Provider(ProviderName).Count;
        }

        /// <summary>
        /// The row is not refreshed or fetched. This stub only checks the provider and returns Row
        /// as it came in.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            return Row;
        }

        /// <summary>
        /// CommandText and Params are ignored and nothing is executed. The only effect is the fault
        /// raised when the provider is not held.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            if (pDataIN.Length < 1 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The user is missing";
                return 1;
            }
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "The password is missing";
                return 1;
            }
            pStError = "";
            pDataOUT = new object[] { pDataIN[0], System.Threading.Interlocked.Increment(ref Server.Logins) };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = new object[pDataIN.Length + 1];
            pDataOUT[0] = company;
            pDataIN.CopyTo(pDataOUT, 1);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, code =>
                (object)(System.IO.Path.Combine(Environment.CurrentDirectory, code + ".exe") + " " + pStParams));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            if (pDataIN.Length < 1 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "The SQL statement is empty";
                return 1;
            }
            return 0;
        }

        public object CrearNovedades(object[] pParametrosIn, out object[] pParametrosOut)
        {
            Call("CrearNovedades", pParametrosIn);
            pParametrosOut = pParametrosIn;
            return pParametrosIn.Length;
        }

        public object ActualizaDesiTerminadas(ref object[] PdataIn, out object[] pDataOtu, out string pError)
        {
            Call("ActualizaDesiTerminadas", PdataIn);
            pDataOtu = PdataIn;
            pError = "";
            return PdataIn.Length;
        }
    }
}

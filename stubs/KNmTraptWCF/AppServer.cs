// Stand-in for the Kactus application server, not that server: it serves the
// IKNmTraptWCF contract over net.tcp with a small in-memory store of provider rows,
// so that KNmTrapt and its host can run. Usage: KNmTraptWCF [port] (8090 by default).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmTraptBD.ServiceReference;

namespace KNmTraptWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmTraptWCF
    {
        private static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        private static int logins;
        private string user;
        private string company;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Console.WriteLine("KNmTraptWCF en " + Open(port).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmTraptWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmTraptWCF");
            host.Open();
            return host;
        }

        private void Begin(string operation, object input)
        {
            Console.WriteLine(operation + " " + input);
            if (user == null)
                throw new FaultException("Sesion no iniciada");
        }

        private static List<string> Rows(string providerName)
        {
            List<string> rows;
            if (!providers.TryGetValue(providerName, out rows))
                throw new FaultException("Proveedor desconocido: " + providerName);
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN != null && pDataIN.Length > 1 ? pDataIN[1] as string : null;
            Console.WriteLine("ProgramLogin " + name);
            pDataOUT = null;
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { name, Interlocked.Increment(ref logins) };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Begin("AS_ApplyUpdates", ProviderName);
            string[] rows = Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                    providers[ProviderName] = new List<string>();
                providers[ProviderName].AddRange(rows);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Begin("AS_GetRecords", ProviderName);
            string[] rows;
            lock (providers)
                rows = Rows(ProviderName).Take(Count < 0 ? int.MaxValue : Count).ToArray();
            RecsOut = rows.Length;
            return Encoding.UTF8.GetBytes(string.Join("\n", rows));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Begin("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Begin("AS_GetProviderNames", "");
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Begin("AS_GetParams", ProviderName);
            lock (providers)
                return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Begin("AS_RowRequest", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Begin("AS_Execute", CommandText);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Begin("Generic", string.Join(",", pDataIN));
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Begin("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Begin("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Begin("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(programa => (object)("programas/" + programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Begin("GenerarRMT", string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Begin("AsignaEmpresa", pDataIN[0]);
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = pDataIN[0] as string;
            Begin("EjecutarSQL", statement);
            pDataOUT = null;
            if (string.IsNullOrEmpty(statement))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { statement };
            pStError = "";
            return 0;
        }
    }
}

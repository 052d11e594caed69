// Stand-in for the application server's service IKPrCargoWCF, which can't be had here: it has no
// providers, database or real login, and computes every answer from what it receives.
namespace KPrCargoWCF {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using KactusDiscovery;
    using KPrCargoBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KPrCargoWCFService : IKPrCargoWCF {
        // Kept for all sessions, as a database would: each provider's data and parameters.
        private static readonly Dictionary<string, object> Records = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        private object user;
        private object company;

        /// <summary>
        /// Opens the service on net.tcp://localhost:port/name; Close on the host stops it.
        /// </summary>
        public static ServiceHost Open(int port, string name) {
            var host = new ServiceHost(typeof(KPrCargoWCFService));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKPrCargoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + name));
            host.Open();
            return host;
        }

        private static void Log(string operation, params object[] args) {
            Console.WriteLine(operation + " " + string.Join(" ", args.Select(Show)));
        }

        private static string Show(object value) {
            var items = value as object[];
            return items != null ? "{ " + string.Join(", ", items.Select(Show)) + " }" : value == null ? "null" : value.ToString();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Records)
                Records[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object records;
            lock (Records)
                Records.TryGetValue(ProviderName, out records);
            RecsOut = records == null ? 0 : 1;
            OwnerData = new object[] { CommandText }.Concat(Params).ToArray();
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            Log("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames() {
            Log("AS_GetProviderNames");
            lock (Records)
                return string.Join(",", Records.Where(p => p.Value != null).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            Log("AS_GetParams", ProviderName, OwnerData);
            object kept;
            lock (Parameters)
                Parameters.TryGetValue(ProviderName, out kept);
            return kept;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (Parameters)
                Parameters[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Log("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0]))) {
                pStError = "Falta el usuario";
                return 1;
            }
            user = pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            Log("Generic", (object)pDataIN);
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN) {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) {
            Log("AsignaEmpresa", (object)pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0]))) {
                pStError = "Falta el texto SQL";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}

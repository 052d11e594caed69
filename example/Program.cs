// Plays the Delphi MIDAS client's part: there is no COM here, so it creates KPrCargo with new and
// calls each of its jobs once against the application server (arguments: host:port, service, user).
namespace Example {
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using KPrCargoBD;

    public static class Program {
        /// <summary>
        /// Arrays print recursively as { a, b }, strings quoted, null and DBNull by name, so {
        /// "ana" } shows the login's echo.
        /// </summary>
        private static string Show(object value) {
            var items = value as object[];
            return items != null ? "{ " + string.Join(", ", items.Select(Show)) + " }" : value == null ? "null" : value is DBNull ? "DBNull" : value is string ? "\"" + value + "\"" : value.ToString();
        }

        public static int Main(string[] args) {
            string server = args.Length > 0 ? args[0] : "localhost:8523";
            string service = args.Length > 1 ? args[1] : "KPrCargoWCF";
            string user = args.Length > 2 ? args[2] : "ana";
            var cargo = new KPrCargo();
            // Must precede every job, which all use the channel it opens; a second call starts a
            // new session with no user.
            cargo.Set_Appserver(server, service);
            object dataOut;
            string error;
            // The server keeps the first element as the session's user; an empty one answers 1
            // with "Falta el usuario".
            int code = cargo.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(dataOut) + " " + Show(error));
            if (code != 0)
                return 1;

            int count;
            object owner = null;
            // Stores the delta under provider Cargos, which the next two calls read back; the
            // server's null answer prints as DBNull.
            Console.WriteLine("AS_ApplyUpdates: " + Show(cargo.AS_ApplyUpdates("Cargos", "cargos de " + user, 0, out count, ref owner)) + ", errors " + count);
            Console.WriteLine("AS_GetProviderNames: " + Show(cargo.AS_GetProviderNames()));
            // As the tests show, a non-array 42 travels as { 42 } and the null command text as "",
            // so OwnerData returns { "", 42 } with one record counted.
            object parameters = 42;
            object records = cargo.AS_GetRecords("Cargos", -1, out count, 0, null, ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + Show(records) + ", records " + count + ", Params " + Show(parameters) + ", OwnerData " + Show(owner));
            parameters = new object[] { "COD", 7 };
            cargo.AS_Execute("Cargos", "UPDATE", ref parameters, ref owner);
            Console.WriteLine("AS_Execute, then AS_GetParams: " + Show(cargo.AS_GetParams("Cargos", ref owner)));
            Console.WriteLine("AS_RowRequest: " + Show(cargo.AS_RowRequest("Cargos", "fila 1", 0, ref owner)));
            Console.WriteLine("AS_DataRequest: " + Show(cargo.AS_DataRequest("Cargos", DBNull.Value)));

            cargo.AsignaEmpresa(new object[] { "EMP01", "Empresa uno" });
            // DBNull travels as { "" }, so Generic counts 1 and returns user, company, then "": {
            // "ana", "EMP01", "" }.
            Console.WriteLine("AsignaEmpresa, then Generic: " + cargo.Generic(DBNull.Value, out dataOut) + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + cargo.BuscarFechaServidor());
            cargo.ActualizarSalidas("PRG01");
            Console.WriteLine("ActualizarSalidas: done");
            cargo.BuscarPathProgramaArreglo(new object[] { "nomina", "cargos" }, "modo=1", "ADM", user, out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + cargo.GenerarRMT(new object[] { "RMT", 2026, 12 }));
            code = cargo.EjecutarSQL(new object[] { "SELECT * FROM CARGOS WHERE COD = ?", 7 }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + code + " " + Show(dataOut) + " " + Show(error));
            try {
                // A string where an array belongs raises a COMException naming
                // InvalidCastException.
                cargo.GenerarRMT("RMT");
            } catch (COMException ex) {
                Console.WriteLine("GenerarRMT with no array: COMException " + ex.Message);
            }
            // Later calls on this object throw a COMException naming ObjectDisposedException.
            cargo.Dispose();
            Console.WriteLine("Dispose: done");
            return 0;
        }
    }
}

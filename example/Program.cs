// Does the COM client's part: creates KNmPdjef, connects, logs in and makes each call once.
// Run: Example.exe HOST PORT USER PASSWORD
using System;
using KNmPdjefBD;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Formats values for the console: byte arrays by their length, nested object arrays
        /// recursively inside braces, and DBNull and null by name.
        /// </summary>
        static string Show(object value)
        {
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            if (value is object[])
                return "{" + string.Join(", ", Array.ConvertAll((object[])value, Show)) + "}";
            if (value is DBNull)
                return "DBNull";
            return value == null ? "null" : value.ToString();
        }

        static int Main(string[] args)
        {
            var client = new KNmPdjef();
            // The first argument is the host and the second the port, which is passed on as a
            // string.
            client.Set_Appserver(args[0], args[1]);

            // ownerData and sqlParams are passed by ref to the AS_ calls, and sqlParams starts as
            // DBNull.Value meaning no parameters.
            object dataOut, ownerData = "", sqlParams = DBNull.Value, prmOut;
            string error;
            int login = client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " " + error);
            // A return of 1 means the login was refused, for example when the user or password is
            // empty, so the client is released and the process exits with 1.
            if (login == 1)
            {
                client.Dispose();
                return 1;
            }

            // Assigns company "01" to the session before Generic, whose output on the stub server
            // begins with that company.
            client.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");

            int errors, recsOut;
            // On the stub server, this first call creates the "clientes" provider with these three
            // bytes. Every later AS_ call on "clientes" would otherwise fault because the provider
            // is not held.
            object applied = client.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, 0, out errors, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + Show(applied) + ", errors " + errors);
            // A Count of -1 asks for all held records, so recsOut reports how many were joined.
            object records = client.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref sqlParams, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(records) + ", " + recsOut + " records");
            Console.WriteLine("AS_GetParams: " + Show(client.AS_GetParams("clientes", ref ownerData)));
            Console.WriteLine("AS_RowRequest: " + Show(client.AS_RowRequest("clientes", "fila 1", 0, ref ownerData)));
            Console.WriteLine("AS_DataRequest: " + Show(client.AS_DataRequest("clientes", new object[] { "a", "b" })));
            Console.WriteLine("AS_GetProviderNames: " + Show(client.AS_GetProviderNames()));
            client.AS_Execute("clientes", "UPDATE clientes SET activo = 1", ref sqlParams, ref ownerData);
            Console.WriteLine("AS_Execute: done");

            int generic = client.Generic(new object[] { "consulta", 7 }, out dataOut);
            Console.WriteLine("Generic: " + generic + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            client.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: NM001");
            client.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/u", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + client.GenerarRMT(new object[] { "2026", "12" }));
            int sql = client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + Show(dataOut) + " " + error);
            Console.WriteLine("CrearNovedades: " + Show(client.CrearNovedades(new object[] { "N1", 100 }, out prmOut)) + " " + Show(prmOut));
            // desiIn is declared as object because it is passed by ref to the client's
            // ActualizaDesiTerminadas.
            object desiIn = new object[] { "D1" };
            object desi = client.ActualizaDesiTerminadas(ref desiIn, out prmOut, out error);
            Console.WriteLine("ActualizaDesiTerminadas: " + Show(desi) + " " + Show(prmOut) + " " + error);

            // Releases the client's session once every call has been made.
            client.Dispose();
            Console.WriteLine("Dispose: done");
            return 0;
        }
    }
}

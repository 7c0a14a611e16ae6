// Does with KNmTrapt what the Delphi client does through COM: log in, save rows,
// read them back and ask the server's date.
// Usage: KNmTraptHost <host> <port> <user> <password> <provider> [row ...]
using System;
using System.Linq;
using System.Text;
using KNmTraptBD;

namespace KNmTraptHost
{
    public static class Program
    {
        /// <summary>
        /// Exit codes are 2 for too few arguments, 1 when the login is refused and 0 once every
        /// call has gone through.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("Uso: KNmTraptHost <host> <port> <user> <password> <provider> [row ...]");
                return 2;
            }
            // One KNmTrapt object is used through two interfaces: the Midas IAppServer view
            // carries the provider calls, and the IKNmTrapt cast carries the server address, login
            // and date.
            Midas.IAppServer appServer = new KNmTrapt();
            IKNmTrapt trapt = (IKNmTrapt)appServer;
            trapt.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // A result of 1 is a refused login, and error then holds the message that is printed.
            if (trapt.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            string provider = args[4];
            object ownerData = null;
            int errorCount;
            // Each argument after the provider becomes one row, and the rows are joined by
            // newlines and sent as UTF-8, so "1;Ana" "2;Luis" become "1;Ana\n2;Luis".
            appServer.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(string.Join("\n", args.Skip(5))), -1, out errorCount, ref ownerData);
            Console.WriteLine("Proveedores: " + appServer.AS_GetProviderNames());
            object parameters = DBNull.Value;
            int recsOut;
            // The rows come back as a byte array and are decoded with the same UTF-8 encoding they
            // were sent in.
            byte[] rows = (byte[])appServer.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine(Encoding.UTF8.GetString(rows));
            Console.WriteLine("RecsOut: " + recsOut);
            Console.WriteLine("Fecha del servidor: " + trapt.BuscarFechaServidor());
            ((IDisposable)appServer).Dispose();
            return 0;
        }
    }
}

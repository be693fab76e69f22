using System;
using KGdTiaccBD;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: creates KGdTiacc as CreateObject("KGdTiaccBD.KGdTiacc") would,
    /// logs in and asks for the server's date. Arguments: host port user password.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KGdTiacc server = new KGdTiacc();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int code = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.Dispose();
        }
    }
}

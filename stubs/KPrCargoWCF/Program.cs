// Stand-in for the application server: starts KPrCargoWCFService on net.tcp://localhost:PORT/NAME
// (arguments PORT and NAME, by default 8523 and KPrCargoWCF) and runs until it is stopped.
namespace KPrCargoWCF {
    using System;
    using System.Threading;

    public static class Program {
        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            string name = args.Length > 1 ? args[1] : "KPrCargoWCF";
            KPrCargoWCFService.Open(port, name);
            Console.WriteLine("Listening on net.tcp://localhost:" + port + "/" + name);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

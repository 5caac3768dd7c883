// The start: a console stand-in for the PrilaDex WebAPI server that loads the FK documents module and serves it
// on http://127.0.0.1:<FKDOCS_PORT>/ through HttpListener.
using System;
using System.Threading;

namespace PrilaDex.WebAPI.Host
{
    public static class Program
    {
        public static void Main()
        {
            var port = HostSetup.Setting("FKDOCS_PORT", "5080");
            using (var server = HostSetup.Serve("http://127.0.0.1:" + port + "/"))
            {
                Console.WriteLine("Moduł dokumentów FK: http://127.0.0.1:" + port + "/api/v2025.1/FKDocuments");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

// Stand-in for the company's application server: hosts IAppServerService for KNmPasun.
using System;
using System.ServiceModel;
using System.Threading;
using KNmPasunBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens a host on net.tcp://localhost:port/KNmPasunWCF, one AppServerService a session.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmPasunWCF");
            host.Open();
            return host;
        }
    }
}

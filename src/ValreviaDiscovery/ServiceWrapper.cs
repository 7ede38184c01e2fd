using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: valueA is the server's host name,
    /// valueB its TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmPasunWCF");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}

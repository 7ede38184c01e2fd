using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server at host and TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmPasunWCF");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}

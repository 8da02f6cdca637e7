using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel of a service contract on the application server.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// valueA is the application server's host and valueB its port. The channel is created at
        /// once on net.tcp://{host}:{port}/{contract name}.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}

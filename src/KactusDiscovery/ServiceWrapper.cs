using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel of a service contract on the application server.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Takes the application server's host and port. The channel is created at once on
        /// net.tcp://{host}:{port}/{contract name}.
        /// </summary>
        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                "net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}

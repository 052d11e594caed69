namespace KactusDiscovery {
    using System.ServiceModel;

    /// <summary>
    /// Joins the library to its application server: valueA is the server's address as host:port,
    /// valueB the service's name. The contract requires sessions, so the channel goes over
    /// net.tcp, without security, to net.tcp://valueA/valueB.
    /// </summary>
    public class ServiceWrapper<T> {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB) {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesBehavior.Apply(factory.Endpoint);
            this.Channel = factory.CreateChannel();
            // The factory serves this one channel, so it is released when the channel closes or aborts.
            ((ICommunicationObject)this.Channel).Closed += delegate { factory.Abort(); };
        }
    }
}

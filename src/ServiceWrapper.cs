using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of T to the application server: servidor is the server's host name,
    /// puerto its port, and the service is at net.tcp://{servidor}:{puerto}/{T's name without its I}.
    /// The factory is released when its channel is closed or aborted.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            string servicio = typeof(T).Name.Substring(1);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + servicio);
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion);
            TiposConocidos.Aplicar(fabrica.Endpoint.Contract);
            Channel = fabrica.CreateChannel();
            ((ICommunicationObject)Channel).Closed += delegate { fabrica.Abort(); };
        }
    }
}

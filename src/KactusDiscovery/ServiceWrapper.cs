using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Joins KNmIcche to its application server: builds a session channel of contract T on a
    /// NetTcpBinding without security, for net.tcp://{valueA}:{valueB}/, where valueA is the host
    /// and valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel through which every call reaches the server.
        /// </summary>
        public T Channel { get; private set; }
    }
}

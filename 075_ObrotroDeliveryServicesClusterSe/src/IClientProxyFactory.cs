namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;
    using Contract;

    /// <summary>
    /// Defines factory methods for creating initialised join service client proxy objects
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public interface IClientProxyFactory
    {
        /// <summary>
        /// Gets or sets the remote service URI.
        /// </summary>
        /// <value>
        /// The remote service URI.
        /// </value>
        Uri RemoteServiceUri { get; set; }

        /// <summary>
        /// Initialises and returns an instance of <see cref="IClusterJoin" />
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <param name="timeout">The timeout value for all proxies.</param>
        /// <returns>Instantiated <see cref="IClusterJoin" /> proxy object</returns>
        IClusterJoin CreateProxyInstance(string hostname, TimeSpan timeout);


        /// <summary>
        /// Initialises and returns an instance of <see cref="IClusterJoin" />
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <param name="sendTimeout">The send timeout.</param>
        /// <param name="openTimeout">The open timeout.</param>
        /// <param name="closeTimeout">The close timeout.</param>
        /// <returns>Instantiated <see cref="IClusterJoin" /> proxy object</returns>
        IClusterJoin CreateProxyInstance(string hostname, TimeSpan sendTimeout, TimeSpan openTimeout, TimeSpan closeTimeout);

        /// <summary>
        /// Initialises and returns an instance of <see cref="IClusterJoinLocal" />
        /// </summary>
        /// <param name="timeout">The timeout value for all proxies.</param>
        /// <returns>Instantiated <see cref="IClusterJoinLocal" /> proxy object</returns>
        IClusterJoinLocal CreateProxyInstance(TimeSpan timeout);

    }
}

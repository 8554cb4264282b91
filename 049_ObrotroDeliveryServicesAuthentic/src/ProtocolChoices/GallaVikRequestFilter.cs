namespace Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices
{
    using System;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

    /// <summary>
    /// The obrotro ag basic request filter.
    /// </summary>
    public class GallaVikRequestFilter : IChoiceRequestFilter
    {
        /// <summary>
        /// The gateway mapper.
        /// </summary>
        private readonly IGatewayMapper GatewayMapper;

        /// <summary>
        /// This is true when a password is required or password-less single sign-on is allowed. It
        /// is fixed at construction because the settings are not kept, so later settings changes do
        /// not affect this instance.
        /// </summary>
        private readonly bool MapGateway;

        /// <summary>
        /// Initializes a new instance of the <see cref="GallaVikRequestFilter"/> class.
        /// </summary>
        /// <param name="settings">
        /// The settings. 
        /// </param>
        /// <param name="gatewayMapper">
        /// The gateway mapper. 
        /// </param>
        public GallaVikRequestFilter(IGallaVikSettings settings, IGatewayMapper gatewayMapper, bool passwordRequired)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (gatewayMapper == null)
            {
                throw new ArgumentNullException("gatewayMapper");
            }

            this.GatewayMapper = gatewayMapper;
            this.MapGateway = passwordRequired || settings.AllowsPasswordlessSso;
        }

        /// <summary>
        /// Filter the supplied request.
        /// </summary>
        /// <param name="request">
        /// The request. 
        /// </param>
        /// <returns>
        /// Whether the request was accepted based on its existence. 
        /// </returns>
        [System.ComponentModel.Localizable(false)]
        public bool AddChoiceForRequest(HttpRequestBase request)
        {
            // Neither a password is required nor password-less single sign-on allowed, so skip our work and return false
            if (!this.MapGateway)
            {
                TraceHelper.Tracer.WriteVerbose("GallaVikRequestFilter: Not allowed to map the gateway.");
                return false;
            }

            // The header reads are guarded so they run only when verbose tracing is enabled.
            if (TraceHelper.Tracer.TraceVerbose)
            {
                TraceHelper.Tracer.WriteVerbose("GallaVikRequestFilter: Search for Gateway;");
                TraceHelper.Tracer.WriteVerbose("\tAG Header: {0}", request.Headers["X-Obrotro-Via"]);
                TraceHelper.Tracer.WriteVerbose("\tX-Forwarded-For: {0}", request.Headers["X-Forwarded-For"]);
                TraceHelper.Tracer.WriteVerbose("\tREMOTE_ADDR: {0}", request.ServerVariables["REMOTE_ADDR"]);
            }

            // An untrusted gateway only means no choice is added. Any other exception from the
            // mapper reaches the caller. A null result, from no clusters or no detected gateway,
            // also gives false.
            try
            {
                return this.GatewayMapper.FindGateway(request) != null;
            }
            catch (GatewayNotTrustedException)
            {
                return false;
            }
        }
    }
}

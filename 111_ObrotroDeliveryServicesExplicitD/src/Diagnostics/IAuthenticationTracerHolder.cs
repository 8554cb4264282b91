namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// An explicit authentication component that requires a <see cref="Tracer"/> instance to report diagnostics.
    /// </summary>
    public interface IAuthenticationTracerHolder
    {
        /// <summary>
        /// The tracer used when reporting diagnostics.
        /// </summary>
        Tracer AuthenticationTracer { get; set; }
    }
}

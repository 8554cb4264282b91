/*
 * Holds the single shared tracer that the IIS code writes diagnostics to; it is fetched once, at
 * type initialisation, under the platform prefix followed by "IIS".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics
{
    public static class IisTracer
    {
        public static readonly string IisTracerName = TracerManager.OBROTRO_PREFIX + "IIS";

        #region Private Members
        static private readonly Tracer tracer = TracerManager.GetTracer(IisTracerName);
        #endregion

        #region Properties
        static public Tracer Tracer
        {
            get { return tracer; }
        }
        #endregion
    }
}

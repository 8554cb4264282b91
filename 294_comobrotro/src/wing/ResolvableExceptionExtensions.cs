/*
 * Extension methods that let any exception be asked for error resolutions by locating a
 * ResolvableException within it through GetNestedExceptionOfType and reading that exception's
 * suggestions.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing;
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
    public static class ResolvableExceptionExtensions
    {
        public static ErrorResolution[] GetSuggestedResolutions(this System.Exception exception)
        {
            var euexception = exception.GetNestedExceptionOfType<ResolvableException>(true);
            // Null when no ResolvableException is found, so callers must check before iterating.
            return (euexception != null) ? euexception.SuggestedResolutions : null;
        }
    
        public static bool HasSuggestedResolution(this System.Exception exception, ErrorResolution resolution)
        {
            var euexception = exception.GetNestedExceptionOfType<ResolvableException>(true);
            return euexception != null && euexception.HasSuggestedResolution(resolution);
        }
    }
}

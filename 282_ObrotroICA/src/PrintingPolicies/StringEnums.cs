/*
 * Enumerations for policy states and UPS modes; the UPS policy classes keep a StateDefault, and
 * UpsEnable keeps an EnableUPSenum value.
 */
namespace Obrotro.ICA.PrintingPolicies
{
    public enum StateDefault 
    {
        NotConfigured,

        Enabled,

        UseDefault
    };

     public enum State
     {
         NotConfigured,

         Enabled,

         Disabled
     };

    public enum EnableUPSenum
    {
        UpsDisabled,

        UpsEnabledWithFallback,

        UpsOnlyEnabled,

    }
}

/*
 * Request wrapper for a WING access token. The base class receives a services context built from
 * the farms and the token's inner token. The constructor then sets the passthrough and smartcard
 * flags from the token.
 */
using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class PnaWebRequestWrapper : RequestWrapperBase
    {
        public PnaWebRequestWrapper(WingAuthenticationConfiguration authConfig, IProvider engine, 
                                    WingAccessToken token, List<ISource> farms, 
                                    List<EquivalentFarmSetElement> equivalentFarmSetElements, string radeSessionUrl)
            : base(authConfig, CreateContext(token, farms), engine, farms, equivalentFarmSetElements, radeSessionUrl)
        {
            // CreateContext reads token.Token while the base constructor arguments are evaluated,
            // so a null token fails there before these lines run.
            IsPassthrough = IsPassthroughToken(token);
            IsSmartcard = token.IsSmartcard;
        }

        private static ServicesContextImpl CreateContext(WingAccessToken token, IEnumerable<ISource> farms)
        {
            return new ServicesContextImpl(farms, token.Token, accessConditions: null);
        }
        
        private static bool IsPassthroughToken(WingAccessToken wingToken)
        {
            var token = wingToken.Token;
            // Only a SimpleSIDToken or a WindowsToken counts as passthrough; any other inner token
            // type gives false.
            return (token is SimpleSIDToken || token is WindowsToken);
        }
    }
}

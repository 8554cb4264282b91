/*
 * Holds the validated settings and token manager, and builds a new ProtocolChoicesManagerBase on
 * each CreateProtocolChoicesManager call. Only the two null checks run here. The issuing service
 * id is checked, and the choice maps built, when a manager is created, so a bad id surfaces at
 * that call.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices
{
    public class ProtocolChoicesManagerFactoryBase
    {
        protected readonly IProtocolChoicesSettings ProtocolChoicesSettings;
        protected readonly ITokenManager TokenManager;

        public ProtocolChoicesManagerFactoryBase(IProtocolChoicesSettings protocolChoicesSettings, ITokenManager tokenManager)
        {
            if (protocolChoicesSettings == null)
            {
                throw new ArgumentNullException("protocolChoicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            ProtocolChoicesSettings = protocolChoicesSettings;
            TokenManager = tokenManager;
        }

        /// <summary>
        /// Virtual so that a subclass can return a different manager from the same stored inputs.
        /// </summary>
        public virtual IProtocolChoicesManager CreateProtocolChoicesManager()
        {
            return new ProtocolChoicesManagerBase(ProtocolChoicesSettings, TokenManager);
        }
    }
}

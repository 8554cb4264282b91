/*
 * Describes an authentication point that uses an AG authentication service. It holds a service
 * URL, an AG authentication method, a prompt-password flag, a password-change policy and a
 * password-expiry warning policy. The two policies fall back to field-initializer defaults when
 * null is passed. The point never claims to carry identity, and it reports itself federated only
 * for Kerberos smart-card authentication. Equals compares all five settings.
 */
using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    public class AGAuthPoint : AuthPoint
    {
        private bool promptPassword;
        private string agAuthenticationServiceUrl;
        private AGAuthenticationMethod authenticationMethod;

        /// <summary>
        /// Passes null for both policies, so the defaults from the field initializers are kept.
        /// </summary>
        public AGAuthPoint(bool promptPassword, string agAuthenticationServiceUrl, AGAuthenticationMethod authMethod)
            :this(promptPassword, agAuthenticationServiceUrl, authMethod, null, null)
        {
        }

        /// <summary>
        /// Field initializers run before the constructor body. These values therefore remain in
        /// place whenever the caller passes null for a policy.
        /// </summary>
        private AllowChangePassword passwordChangePolicy = AllowChangePassword.NEVER;
        private PasswordExpiryWarningPolicy passwordExpiryWarnPolicy = new PasswordExpiryWarningPolicy();
        public AGAuthPoint(bool promptPassword, string agAuthenticationServiceUrl, AGAuthenticationMethod authMethod,
            AllowChangePassword passwordChangePolicy, PasswordExpiryWarningPolicy passwordExpiryWarnPolicy)
        {
            this.promptPassword = promptPassword;
            this.agAuthenticationServiceUrl = agAuthenticationServiceUrl;
            this.authenticationMethod = authMethod;
            if(passwordChangePolicy != null)
            {
                this.passwordChangePolicy = passwordChangePolicy;    
            }
            if(passwordExpiryWarnPolicy != null)
            {
                this.passwordExpiryWarnPolicy = passwordExpiryWarnPolicy;
            }
        }

        public bool isPromptPasswordEnabled()
        {
            return promptPassword;
        }

        public string getAGAuthenticationServiceUrl()
        {
            return agAuthenticationServiceUrl;
        }

        public AGAuthenticationMethod getAuthenticationMethod()
        {
            return authenticationMethod;
        }

        public AllowChangePassword getPasswordChangePolicy()
        {
            return passwordChangePolicy;
        }

        public PasswordExpiryWarningPolicy getPasswordExpiryWarnPolicy()
        {
            return passwordExpiryWarnPolicy;
        }

        /// <summary>
        /// Returns a constant false.
        /// </summary>
        public override bool HasIdentity
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Only the SMART_CARD_KERBEROS method counts as federated. Every other
        /// AGAuthenticationMethod value gives false.
        /// </summary>
        public override bool IsFederated
        {
            get
            {
                return (this.authenticationMethod == AGAuthenticationMethod.SMART_CARD_KERBEROS);
            }
        }

        /// <summary>
        /// Each field is compared with object.Equals, so two nulls count as equal. The `as` cast
        /// accepts subclasses of AGAuthPoint as well.
        /// </summary>
        public override bool Equals(object o)
        {
            AGAuthPoint ap2 = o as AGAuthPoint;
            if (ap2 == null)
            {
                return false;
            }

            return object.Equals(agAuthenticationServiceUrl, ap2.agAuthenticationServiceUrl)
                && object.Equals(authenticationMethod, ap2.authenticationMethod)
                && object.Equals(passwordChangePolicy, ap2.passwordChangePolicy)
                && object.Equals(passwordExpiryWarnPolicy, ap2.passwordExpiryWarnPolicy)
                && this.promptPassword == ap2.promptPassword;
        }

        /// <summary>
        /// Folds each field in with a multiplier of 31, using 0 for null. The prompt flag
        /// contributes 1231 when true and 1237 when false.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            result = 31 * result + (agAuthenticationServiceUrl == null ? 0 : agAuthenticationServiceUrl.GetHashCode());
            result = 31 * result + (authenticationMethod == null ? 0 : authenticationMethod.GetHashCode());
            result = 31 * result + (passwordChangePolicy == null ? 0 : passwordChangePolicy.GetHashCode());
            result = 31 * result + (passwordExpiryWarnPolicy == null ? 0 : passwordExpiryWarnPolicy.GetHashCode());
            result = 31 * result + ((this.promptPassword) ? 1231 : 1237);
            return result;
        }
    }
}

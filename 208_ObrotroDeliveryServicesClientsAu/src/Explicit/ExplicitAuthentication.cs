/*
 * Declares the contract for explicit, form-based authentication: the steps a caller can ask for,
 * the states it can get back, and the authenticator, consumer and factory interfaces. Each enum
 * gives some values a second name for the controllers that read them; an alias has its target's
 * number, so ToString or a switch cannot tell the two apart.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public enum ActionType
    {
        /// <summary>
        /// Unaliased members are numbered 0 to 6, Login to CancelChangePassword; the aliases below
        /// reuse these values rather than adding new ones.
        /// </summary>
        Login,
        LoginAttempt,
        SendGenericForm,
        ChangePassword,
        ChangePasswordConfirm,
        GetChangeCredentialForm,
        CancelChangePassword,

        // The names the desktop appliance's authentication controller asks for the same steps.
        GetAuthenticationMethods = Login,
        PostForms = LoginAttempt,
        PostGenericForm = SendGenericForm,
        ConfirmChangePassword = ChangePasswordConfirm,
    }

    public enum ExplicitState
    {
        UnInitialised,
        Authenticate,
        ChangePassword,
        ChangePasswordConfirm,
        TokenReceived,
        FailureMessage,
        GenericForm,
        Failed,
        Error,
        ActionCancelled,

        // The names the web proxy's authentication controller reads for the same states.
        AuthenticationSucceeded = TokenReceived,
        LoginForm = Authenticate,
        ChangePasswordForm = ChangePassword,
        ChangePasswordCancelled = ActionCancelled,

        // States only the controller names; this authenticator never reports them.
        CredentialMismatch,
        ChangePasswordRequired,
        VerificationRequired,
        ReusedToken,
        GetAuthenticationMethods,

        // The names the desktop appliance's authentication controller reads for the same states.
        TokensRequired = TokenReceived,
        PostForms = Authenticate,
        ConfirmChangePassword = ChangePasswordConfirm,
        GenericForms = GenericForm,
        ResetPassword = FailureMessage
    }

    public interface IExplicitAuthenticator
    {
        void Initialise(string protocolName, string explicitURL, string tokenServiceId, string tokenServiceUrl, TimeSpan tokenLifetime, string languages);

        LoginRet Authenticate(ActionType formsAction, IDictionary<string, string> formsParameters);

        LoginRet GetChangeCredentialsForm(string serviceUrl, string token, Dictionary<string, string> extraHeaders);

        RequestTokenResponse GetTokenForChangePassword(ObneZoChallenge challenge, string languagesHeader, int tokenLifetimeInMinutes, string primaryToken);

        string ProtocolName { get; set; }
    }

    public interface IExplicitAuthenticatorConsumer
    {
        IExplicitAuthenticator ExplicitAuthenticator { get; set; }
    }

    public interface IExplicitAuthenticatorFactory
    {
        IExplicitAuthenticator CreateInstance();
    }
}

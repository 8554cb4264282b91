/*
 * Wraps another provider so that resource queries pass straight through to it, while an
 * access-token rejection from the XML service becomes an application-level error. findResources is
 * the only overridden call. It traces the failure reason, then maps it to a 403 result, a
 * bad-account error, a bad-password error or an invalid-token error, checked in that order.
 * Exceptions of any other type propagate unchanged.
 */
using System;
using System.Net;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class EngineWithAccessTokenHandling : BaseDelegatingProvider
    {
        public EngineWithAccessTokenHandling(IProvider baseProvider)
            : base(baseProvider)
        {
        }

        public override QueryResult findResources(Query query, Context env)
        {
            try
            {
                var x = Provider.findResources(query, env);
                return x;
            }
            catch (AccessTokenInvalidException ex)
            {
                TraceHelper.Tracer.WriteError("Access token error retrieving resources: reason:{0} {1}", ex.getReason(), ex);

                // The reason is compared with Equals against each known constant, so the first
                // branch that matches decides which exception is thrown.
                AccessTokenValidationResult reason = ex.getReason();
                TraceHelper.Tracer.WriteWarning("XML Service returned access token failure with reason: '{0}'", reason);

                // We throw different types for specific user authentication failures. Other 
                // authentication failures e.g. invalid tokens are handled generically by PostResource/PostResourceAuthenticated.
                if (AccessTokenValidationResult.FAILED_NOT_LICENSED.Equals(reason))
                {
                    ResourcesLogger.LogWingNotLicensedForRequest();
                    // An unlicensed user gets an HTTP 403 Forbidden result carried inside
                    // ControllerActionException, after the licensing event is logged.
                    throw new ControllerActionException(new HttpStatusActionResult(HttpStatusCode.Forbidden));
                }
                else if (AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED.Equals(reason) ||
                    AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED.Equals(reason) ||
                    AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT.Equals(reason) ||
                    AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS.Equals(reason))
                {
                    TraceHelper.Tracer.WriteError("Access token error treated as bad account");                    
                    // Disabled, expired, locked-out and outside-login-hours accounts all share
                    // this one exception.
                    throw new BadAccountException();
                }
                else if (AccessTokenValidationResult.FAILED_SECRET_EXPIRED.Equals(reason) ||
                         AccessTokenValidationResult.FAILED.Equals(reason))
                {
                    TraceHelper.Tracer.WriteError("Access token error treated as bad password");
                    // An expired secret and the plain FAILED reason are both reported as a bad
                    // password.
                    throw new BadPasswordException();
                }

                // Parse other access token failures to a WI_TOKEN_INVALID message.
                TraceHelper.Tracer.WriteError("Access token error treated as invalid token");
                // Reached for every reason not listed in the branches above.
                throw new InvalidTokenException();
            }
        }
    }
}

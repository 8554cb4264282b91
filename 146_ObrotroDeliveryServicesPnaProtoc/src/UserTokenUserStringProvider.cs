/*
 * Maps an access token to a user string. The implementation returns the user SID when the token is
 * SID-based and carries one. Otherwise it logs an error and returns null.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    public interface ITokenUserStringProvider
    {
        string GetUserString(Obrotro.DeliveryServices.WING.Adaptors.WingAccessToken token);
    }

    public class UserSidTokenUserStringProvider : ITokenUserStringProvider
    {
        public string GetUserString(Obrotro.DeliveryServices.WING.Adaptors.WingAccessToken token)
        {
            Obrotro.DeliveryServices.WING.Adaptors.WingSIDBasedAccessToken saccess = token as Obrotro.DeliveryServices.WING.Adaptors.WingSIDBasedAccessToken;
            // A non-SID token, or a SID token whose SID is null, falls through to the null return,
            // so callers must handle null.
            if (saccess != null && saccess.UserSID != null)
            {
                string userString = saccess.UserSID;
                TraceHelper.Tracer.WriteVerbose("UserSidTokenUserStringProvider: sid token user {0} has sid {1}", token.Token.UserIdentity, userString);
                return userString;
            }
            TraceHelper.Tracer.WriteError("UserSidTokenUserStringProvider: unable to map user {0} to sid", token.Token.ShortUserName);
            return null;
        }

    }
}

/*
 * Builds the redirect component's error messages from its resource strings.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    using Obrotro.DeliveryServices.PnaProtocol.Redirect.Properties;

    public static class PnaRedirectLocaliser
    {
        public static string GetMissingConfigUrlMessage()
        {
            return Resources.MissingConfigRedirectUrl;
        }

        public static string GetInvalidSectionMessage(string sectionName)
        {
            // A null section name is shown as "?", so the format call still produces a message.
            return string.Format(Resources.InvalidSection, sectionName ?? "?");
        }
    }
}

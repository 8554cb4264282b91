/*
 * Builds message keys by prefixing names with "ExplicitAuth:", so AuthenticateHeadingKey is
 * "ExplicitAuth:AuthenticateHeadingText".
 */
namespace Obrotro.DeliveryServices.Authentication.ExplicitFeature
{
    public class ExplicitMessages
    {
        public static readonly string ResourceBundle = "ExplicitAuth:";

        /// <summary>
        /// Static fields initialise in textual order, so ResourceBundle must stay above this line;
        /// otherwise the prefix would be null and the key would lose it.
        /// </summary>
        public static readonly string AuthenticateHeadingKey = ResourceBundle + "AuthenticateHeadingText";
    }
}

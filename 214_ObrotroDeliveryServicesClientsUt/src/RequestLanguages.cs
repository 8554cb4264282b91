/*
 * Builds an Accept-Language value by joining the current ASP.NET request's languages with commas,
 * so de-DE and en;q=0.8 give de-DE,en;q=0.8. It falls back to en outside a request or when the
 * request sends no languages.
 */
using System;
using System.Web;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public class RequestLanguages
	{
		public const string ACCEPT_LANGUAGE_HEADER = "Accept-Language";
		public static string GetUserLanguages()
		{
			string[] userLanguages = null;

			try
			{
				if (System.Web.HttpContext.Current != null)
				{
					userLanguages = System.Web.HttpContext.Current.Request.UserLanguages;
				}
			}
			catch (HttpException)
			{
				//just swallow - we're likely not in an ASP.Net context.
			}

			var acceptLangHeader = (userLanguages != null && userLanguages.Length > 0)
				? String.Join(",", userLanguages)
				: "en";

			return acceptLangHeader;
		}
	}
}

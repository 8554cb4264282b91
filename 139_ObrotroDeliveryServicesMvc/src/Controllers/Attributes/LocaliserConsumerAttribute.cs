namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Localisation;
    using Obrotro.DeliveryServices.Localisation.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Localizer consumer attribute
    /// 
    /// Controllers should be decorated with this attribute to give a Localizer based on 
    /// Accept-Language http request
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class LocaliserConsumerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Action executing callback.
        /// </summary>
        /// <param name="filterContext">The action filter context.</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Get localiser factory
            var localiserFactory = ServiceLocation.GetInstance<ILocaliserFactory>();

            // Give controller a localiser
            var localiserConsumer = filterContext.Controller as ILocaliserConsumer;
            // Controllers that do not implement ILocaliserConsumer get no localiser, but the
            // factory is still resolved.
            if (localiserConsumer != null)
            {
                // With no usable languages an empty array is passed, and the factory decides the
                // fallback.
                localiserConsumer.Localiser = localiserFactory.Create(ParseUserLanguages(filterContext.RequestContext.HttpContext.Request.UserLanguages));
            }

            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// Parses accepted language into culture infos.
        /// </summary>
        /// <param name="userLanguages">array of strings of format "cultureInfo name" or "cultureInfo name;q=qvalue" where qvalue is a num between 0 and 1 signifying preference</param>
        /// <returns>Array of cultures ordered by q-value</returns>
        public static CultureInfo[] ParseUserLanguages(string[] userLanguages)
        {
            // A browser that sends no Accept-Language gives null here.
            if (userLanguages == null || userLanguages.Length == 0)
            {
                return new CultureInfo[0];
            }

            var langQValues = new List<QCulture>();
            // Blank entries are skipped; entries with more than one ';' are dropped.
            userLanguages.Where(cultureString => !string.IsNullOrEmpty(cultureString))
                         .Select(cultureString => cultureString.Split(';'))
                         .ToList()
                         .ForEach(splitCulture =>
                         {
                             if (splitCulture.Length == 1)
                             {
                                 // An entry without a q-value counts as full preference, q=1.0.
                                 var culture = LocaleUtilities.GetCulture(splitCulture[0]);
                                 if (culture != null)
                                 {
                                     langQValues.Add(new QCulture(culture, 1.0));
                                 }
                             }
                             else if (splitCulture.Length == 2)
                             {
                                 var culture = LocaleUtilities.GetCulture(splitCulture[0]);
                                 if (culture != null)
                                 {
                                     var qValue = GetQValue(splitCulture[1]);
                                     // GetQValue returns -1 for a malformed q-value, which this
                                     // range check then drops.
                                     if (qValue >= 0 && qValue <= 1)
                                     {
                                         langQValues.Add(new QCulture(culture, qValue));
                                     }
                                 }
                             }
                         });

            // The ordering is stable, so equal q-values keep header order; Distinct keeps a
            // culture only at its highest-ranked position.
            return langQValues.OrderByDescending(qCulture => qCulture.Q).Select(qCulture => qCulture.Culture).Distinct().ToArray();
        }

        /// <summary>
        /// parse a qValue in the form "q=#"
        /// </summary>
        /// <param name="qValue">qValue</param>
        /// <returns>the number or -1 if invlaid</returns>
        private static double GetQValue(string qValue)
        {
            // At most one digit is allowed after the point: "q=0.8" parses, while "q=0.85" fails
            // the match and is dropped.
            var match = Regex.Match(qValue, @"q=((\d*\.?\d?){1})$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            double value;
            // The invariant culture makes "." the decimal separator whatever the server locale is.
            if (match.Success && match.Groups.Count > 1 && double.TryParse(match.Groups[1].Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            return -1;
        }

        /// <summary>
        /// Culture with a preference value
        /// </summary>
        private class QCulture
        {
            public QCulture(CultureInfo culture, double qValue)
            {
                Culture = culture;
                Q = qValue;
            }

            /// <summary>
            /// Get the culture
            /// </summary>
            public CultureInfo Culture { get; private set; }

            /// <summary>
            /// Get the preference value
            /// </summary>
            public double Q { get; private set; }
        }
    }
}

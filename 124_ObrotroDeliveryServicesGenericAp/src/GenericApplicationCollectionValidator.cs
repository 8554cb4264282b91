/*
 * Rejects a generic application collection in which two entries share a marker keyword or a
 * resource id. Only entries whose transform or source is present and enabled contribute a value,
 * and the rest are filtered out as nulls. Marker keywords are checked before resource ids, so when
 * both repeat, only the marker keyword error is thrown. A null or empty collection passes without
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.GenericApplications.Configuration.resources;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Validator that can validate GenericApplicationCollection types.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Most messages in this class are for exception validation so it is expected to have high coupling.")]
    public class GenericApplicationCollectionValidator : ConfigurationValidatorBase
    {
        /// <summary>
        /// Indicates whether a validator object can validate instances of a specified type.
        /// </summary>
        /// <param name="type">The <see cref="System.Type"/> to validate.</param>
        /// <returns>true if objects of type <paramref name="type"/> can be validated; otherwise, false.</returns>
        public override bool CanValidate(Type type)
        {
            // Assignability also accepts types derived from the collection.
            return typeof(GenericApplicationCollection).IsAssignableFrom(type);
        }

        /// <summary>
        /// Validates an object.
        /// </summary>
        /// <param name="value">The value of the configuration element that is being validated.</param>
        public override void Validate(object value)
        {
            Trace.WriteLine(string.Format("Validating GenericApplicationsSection: {0}", value));

            // A value of any other type becomes null here and passes unchecked.
            GenericApplicationCollection collection = value as GenericApplicationCollection;
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            // Check for duplicate markerKeywords
            var markerQueries = from app in collection.Entries()
                                select GetMarkerKeyword(app) into markerQuery
                                where IsNotNull(markerQuery)
                                select markerQuery;

            // The queries are deferred, so the collection's entries are read only when duplicates
            // are looked for here.
            VerifyNoDuplicates(markerQueries, "markerKeyword");

            // Check for duplicate resourceIds
            var resourceQueries = from app in collection.Entries()
                                  select GetResourceId(app) into markerQuery
                                  where IsNotNull(markerQuery)
                                  select markerQuery;

            VerifyNoDuplicates(resourceQueries, "resourceId");
        }

        private static string GetResourceId(GenericApplicationElement app)
        {
            // A missing or disabled source gives null, so disabled entries may repeat a resource
            // id freely.
            if (app == null || app.Source == null || !app.Source.Enabled)
            {
                return null;
            }

            return app.Source.ResourceId;
        }

        private static string GetMarkerKeyword(GenericApplicationElement app)
        {
            // Same rule for transforms: only enabled ones count toward marker keyword uniqueness.
            if (app == null || app.Transform == null || !app.Transform.Enabled)
            {
                return null;
            }

            return app.Transform.MarkerKeyword;
        }

        private static bool IsNotNull<T>(T obj) where T:class
        {
            return obj != null;
        }

        private static void VerifyNoDuplicates<T>(IEnumerable<T> values, string propertyName)
        {
            var duplicates = GetDuplicateValues(values);

            // The deferred duplicate query runs here and again when it is formatted into the
            // message.
            if (duplicates.Count() > 0)
            {
                string errorMessage = string.Format(Resources.DuplicatePropertyValues, propertyName, duplicates.ToArrayString());
                Trace.TraceError(errorMessage);
                // The error is traced before throwing, so it reaches trace listeners even if the
                // caller catches the exception.
                throw new ConfigurationErrorsException(errorMessage);
            }
        }

        private static IEnumerable<T> GetDuplicateValues<T>(IEnumerable<T> values)
        {
            // Groups with default equality, which is case-sensitive for strings; for a, b, a, a
            // only a is returned, and only once.
            return from val in values
                   group val by val into grp
                   where grp.Count() > 1
                   select grp.Key;
        }
    }
}

using System;
using Obrotro.DeliveryServices.Framework.Install;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.IO.Packaging;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
namespace Obrotro.DeliveryServices.Framework.Install.ZipPackage
{
    /// <summary>
    /// Provide access to DS package properties.
    /// </summary>
    /// <remarks>
    /// The DS package contains some useful package properties that can be
    /// accessed without unpacking the whole content, this class expose them
    /// in a usable way for the framework.
    /// </remarks>
    public class PackageInfo
    {
        /// <summary>
        /// Property key used to determines if the package is a container or not.
        /// </summary>
        public const string ParentPropertyKey = "parent";

        /// <summary>
        /// Property key used to determines the direct dependencies.
        /// </summary>
        public const string DirectDependenciesKey = "directDependencies";

        /// <summary>
        /// Property key used to determines the indirect dependencies.
        /// </summary>
        public const string IndirectDependenciesKey = "indirectDependencies";

        /// <summary>
        /// String used to separated properties from the package keywords.
        /// </summary>
        public const string PropertySeparator = ";";

        /// <summary>
        /// String used to separated key from value.
        /// </summary>
        public const string PropertyKeySeparator = "=";

        /// <summary>
        /// String used to separated different values of a property.
        /// </summary>
        public const string PropertyValueSeparator = ",";

        /// <summary>
        /// Feature identifier.
        /// </summary>
        public Guid Identifier { get; set; }

        /// <summary>
        /// Package file location on the disk.
        /// </summary>
        public FileInfo FileLocation { get; set; }

        /// <summary>
        /// Feature title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Feature version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Feature class.
        /// </summary>
        public FeatureClass FeatureClass { get; set; }

        /// <summary>
        /// Feature parent identifier.
        /// </summary>
        public Guid ParentIdentifier { get; set; }

        /// <summary>
        /// Feature dependencies.
        /// </summary>
        public IList<FeatureDependency> Dependencies { get; set; }

        /// <summary>
        /// Feature properties.
        /// </summary>
        /// <remarks>
        /// This property will contains all the key/value pair from the package
        /// keyword deserialized into a string dictionary.
        /// </remarks>
        public IDictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Access the information of a given package and build a representative object.
        /// </summary>
        /// <param name="packageFileInfo">The package file info object.</param>
        /// <param name="frameworkController">Framework controller.</param>
        /// <returns>Instance of the PackageInfo class.</returns>
        /// <exception cref="ArgumentNullException">Exception thrown when the packageFileInfo or frameworkController is null.</exception>
        public static PackageInfo BuildPackageInfo(FileInfo packageFileInfo, IFrameworkController frameworkController)
        {
            // Null arguments throw, but a missing file returns null (see below).
            if (packageFileInfo == null)
                throw new ArgumentNullException("packageFileInfo");

            if (frameworkController == null)
                throw new ArgumentNullException("frameworkController");

            // A missing file is logged and yields null, so callers must check the result.
            if (!packageFileInfo.Exists)
            {
                Trace.WriteLine(String.Format("[PackageInfo::BuildPackageInfo] File not found: {0}", packageFileInfo.Name));
                return null;
            }

            // The package Identifier must parse as a GUID, or new Guid throws and no PackageInfo
            // is built. Empty keywords give null Properties, which GetParent and GetDependencies
            // turn into Guid.Empty and an empty list.
            Trace.WriteLine(String.Format("[PackageInfo::BuildPackageInfo] File: {0}", packageFileInfo.Name));

            // Open the package.
            using (var packageFile = Package.Open(packageFileInfo.FullName, FileMode.Open, FileAccess.Read))
            {
                // Create a dictionary with the properties deserialized from the package keywords.
                var properties = BuildDictionaryFromKeywords(packageFile.PackageProperties.Keywords);

                // Obtain the parent identifier if there is one.
                var parent = GetParent(properties);

                // Obtain the dependencies if there are any.
                var dependencies = GetDependencies(properties);

                // Return the package information object.
                return new PackageInfo
                {
                    Dependencies = dependencies,
                    FeatureClass = FindFeatureClass(frameworkController, packageFile.PackageProperties.Identifier),
                    FileLocation = packageFileInfo,
                    Identifier = new Guid(packageFile.PackageProperties.Identifier),
                    ParentIdentifier = parent,
                    Properties = properties,
                    Title = packageFile.PackageProperties.Title,
                    Version = packageFile.PackageProperties.Version
                };
            }
        }

        /// <summary>
        /// Obtain the parent identifier of the feature.
        /// </summary>
        /// <param name="properties">The feature properties obtained from the metadata information.</param>
        /// <returns>The parent identifier, or Guid.Empty if the feature has no parent.</returns>
        static Guid GetParent(IDictionary<string, string> properties)
        {
            // Check if exists a parent property key in the dictionary.
            if (properties == null || !properties.ContainsKey(ParentPropertyKey))
                return Guid.Empty;

            // Return the parent identifier.
            return new Guid(properties[ParentPropertyKey]);
        }

        /// <summary>
        /// Access the feature dependencies.
        /// </summary>
        /// <param name="properties">The feature properties obtained from the metadata information.</param>
        /// <returns>A FeatureDependency collection object representing the features dependencies.</returns>
        static IList<FeatureDependency> GetDependencies(IDictionary<string, string> properties)
        {
            // This always returns a list, never null, even when there are no properties.
            var dependencies = new List<FeatureDependency>();

            if (properties != null)
            {
                if (properties.ContainsKey(DirectDependenciesKey))
                {
                    // Empty entries are skipped, so "a,,b" gives two entries. Each entry must be a
                    // GUID, or new Guid throws and the whole package read fails.
                    var directDependencies = properties[DirectDependenciesKey].Split(new []{ PropertyValueSeparator }, 
                                                                                     StringSplitOptions.RemoveEmptyEntries);
                    // Direct entries come first, then indirect ones. A GUID listed in both keys
                    // appears twice.
                    dependencies.AddRange(directDependencies.Select(dependency => new FeatureDependency
                                                                                      {
                                                                                          DependentId = new Guid(dependency),
                                                                                          IsDirect = true
                                                                                      }));
                }

                if (properties.ContainsKey(IndirectDependenciesKey))
                {
                    var indirectDependencies = properties[IndirectDependenciesKey].Split(new[] { PropertyValueSeparator }, 
                                                                                     StringSplitOptions.RemoveEmptyEntries);
                    dependencies.AddRange(indirectDependencies.Select(dependency => new FeatureDependency
                                                                                        {
                                                                                            DependentId = new Guid(dependency),
                                                                                            IsDirect = false
                                                                                        }));
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Access the features class by identifier.
        /// </summary>
        /// <param name="frameworkController">Framework controller.</param>
        /// <param name="featureId">The feature identifier.</param>
        /// <returns>A FeatureClass object with the feature class.</returns>
        static FeatureClass FindFeatureClass(IFrameworkController frameworkController, string featureId)
        {
            // An empty id returns null without calling the controller. Any other value must be a
            // GUID.
            return string.IsNullOrEmpty(featureId) ? null : frameworkController.GetClass(new Guid(featureId));
        }

        /// <summary>
        /// Assuming a list of key/value pairs separated by a (;) deserialize them into a dictionary.
        /// </summary>
        /// <param name="packageKeywords">The package content keywords.</param>
        /// <returns>A string dictionary with the keywords values.</returns>
        static IDictionary<string, string> BuildDictionaryFromKeywords(string packageKeywords)
        {
            // Returns null, not an empty dictionary, for missing keywords.
            if (string.IsNullOrEmpty(packageKeywords))
                return null;

            // For example, "parent=G;directDependencies=A,B" splits into two entries. Empty
            // segments from ";;" are dropped.
            var keywords = packageKeywords.Split(new[] { PropertySeparator }, StringSplitOptions.RemoveEmptyEntries);
            // Keeps only entries with exactly two non-empty parts. "a=b=c" and "=b" are dropped,
            // while "a==b" is kept as a→b. Keys are case-sensitive and not trimmed. A repeated key
            // makes ToDictionary throw ArgumentException.
            return (from keyword in keywords
                    select keyword.Split(new[] { PropertyKeySeparator }, StringSplitOptions.RemoveEmptyEntries) into parts
                    where parts.Length == 2 && !String.IsNullOrEmpty(parts[0]) && !String.IsNullOrEmpty(parts[1])
                    select parts).ToDictionary(parts => parts[0], parts => parts[1]);
        }
    }
}

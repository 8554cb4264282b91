using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Localisation.Properties;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A localisation provider that gets its information from the file system .NET .resx files
    /// </summary>
    /// <remarks>
    /// This resource provider is loaded with a base name and a directory. It then scans the directory
    /// for resource files with names of the form:
    /// 
    /// basename.locale.resx
    /// 
    /// e.g.
    /// If the combined value of basename and directory is "c:/foo/bar/resources" then the
    /// resource files that may be loaded are:
    /// 
    /// c:\foo\bar\resources.resx
    /// c:\foo\bar\resources.en.resx
    /// c:\foo\bar\resources.en-GB.resx
    /// c:\foo\bar\resources.de.resx
    /// c:\foo\bar\resources.fr.resx
    /// c:\foo\bar\resources.zu.resx
    /// c:\foo\bar\resources.jp.resx
    /// c:\foo\bar\resources.fr-FR.resx
    /// c:\foo\bar\resources.de-DE.resx
    /// c:\foo\bar\resources.zu-ZU.resx
    /// c:\foo\bar\resources.jp-JP.resx
    /// 
    /// with strings visible to the resource provider at development time prefixed with language and locale codes e.g.
    /// 
    /// Strings visibile always        -> resources.resx      -> "This is a string visible when loading any resource"
    /// Strings visibile to French lang-> resources.fr.resx   -> "Cette chaine est visible uniquement aux utilisateurs français"
    /// Strings visibile UK           -> resources.en-GB.resx-> "This strings is only visible to UK English users"
    /// </remarks>
    public class ResXFileResourceManager : ILocalisedResourceProvider
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private const string DefaultResourceFileFormat = "{0}.resx";

        /// <summary>
        /// Captures the text between the base name and ".resx", e.g. "Errors.en-GB.resx" gives
        /// "en-GB".
        /// </summary>
        private const string ResourceFileRegexFormat = @"{0}\.(.*)\.resx";

        /// <summary>
        /// Also matches names such as "ErrorsExtra.fr.resx"; those fail the regex and are skipped.
        /// </summary>
        private const string ResourceFilePatternFormat = @"{0}*.resx";

        private readonly Dictionary<CultureInfo, ResourceSet> resourceSets;

        private readonly ResourceSet defaultResourceSet;

        /// <summary>
        /// Initialises a new instance of the <see cref="ResXFileResourceManager"/> with the specified base name and the given resource folder.
        /// </summary>
        /// <param name="baseName">
        /// The base name of the resource files.
        /// </param>
        /// <param name="resourceDir">
        /// The directory containing the resource files.
        /// </param>
        public ResXFileResourceManager(string baseName, string resourceDir)
            : base()
        {
            if (string.IsNullOrEmpty(baseName))
            {
                throw new ArgumentOutOfRangeException("baseName");
            }

            if (string.IsNullOrEmpty(resourceDir))
            {
                throw new ArgumentOutOfRangeException("resourceDir");
            }

            DirectoryInfo resourceFolder = new DirectoryInfo(resourceDir);

            // All files are loaded eagerly; an unreadable resx surfaces as ArgumentException from
            // this constructor.
            this.resourceSets = GetResourceSets(resourceFolder, baseName, out this.defaultResourceSet);
        }

        /// <summary>
        /// Obtains a localised string for a given resource name and set of prefered cultures.
        /// </summary>
        /// <param name="desiredCultures">
        /// The preferred locales, best fit will be used in order of precidence.
        /// </param>
        /// <param name="key">
        /// The message key
        /// </param>
        /// <param name="localisedString">
        /// The string to be output, set to null if a string is not matched.
        /// </param>
        /// <returns>
        /// True if the string was found, false otherwise.  If false is returned the localisedString parameter will be set to null.
        /// </returns>
        public virtual bool TryGetString(IEnumerable<CultureInfo> desiredCultures, string key, out string localisedString)
        {
            localisedString = null;
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (desiredCultures == null)
            {
                throw new ArgumentOutOfRangeException("desiredCultures");
            }

            ResourceSet resourceSet;
            foreach (CultureInfo culture in desiredCultures)
            {
                // Cultures without a file are skipped; the first culture whose file holds the key
                // wins.
                if (this.resourceSets.TryGetValue(culture, out resourceSet))
                {
                    if (TryGetValue(resourceSet, key, out localisedString))
                    {
                        return true;
                    }
                }
            }

            // The default file is consulted only after every desired culture has missed.
            if (this.defaultResourceSet != null)
            {
                if (TryGetValue(this.defaultResourceSet, key, out localisedString))
                {
                    return true;
                }
            }

            return false;
        }

        private static Dictionary<CultureInfo, ResourceSet> GetResourceSets(DirectoryInfo resourceFolder, string baseName, out ResourceSet defaultResourceSet)
        {
            defaultResourceSet = null;
            Dictionary<CultureInfo, ResourceSet> resourceSets = new Dictionary<CultureInfo, ResourceSet>();
            Tracer.WriteInformation("Loading resource files under '{0}' with base '{1}'", resourceFolder.FullName, baseName);

            // find list of resource set files 
            string searchPattern = string.Format(ResourceFilePatternFormat, baseName);
            string defaultFileMatch = string.Format(DefaultResourceFileFormat, baseName);
            FileInfo[] localisedResourceFiles = resourceFolder.GetFiles(searchPattern, SearchOption.TopDirectoryOnly);

            Regex localePattern = new Regex(string.Format(ResourceFileRegexFormat, baseName), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            foreach (FileInfo localisedResourceFile in localisedResourceFiles)
            {
                // is is the base resource file?
                if (defaultFileMatch.Equals(localisedResourceFile.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    Tracer.WriteVerbose("Found default resx file '{0}'", localisedResourceFile.FullName);
                    defaultResourceSet = LoadResourceSet(localisedResourceFile);
                    continue;
                }

                // work out what locale we are dealing with
                var localeString = MatchPattern(localePattern, localisedResourceFile.Name);
                if (string.IsNullOrEmpty(localeString))
                {
                    Tracer.WriteVerbose("Unable to determine locale of resx file '{0}'", localisedResourceFile.FullName);
                    continue;
                }

                // check we can make the culture info object
                var culture = LocaleUtilities.GetCulture(localeString);
                if (culture == null)
                {
                    Tracer.WriteVerbose("Ignoring unexpected resx file '{0}'", localisedResourceFile.FullName);
                    continue;
                }

                // check it's not already loaded
                if (resourceSets.ContainsKey(culture))
                {
                    Tracer.WriteWarning("Ignoring duplicate culture '{0}'", culture);
                    continue;
                }

                // try to load the resource set
                var resourceSet = LoadResourceSet(localisedResourceFile);
                if (resourceSet == null)
                {
                    Tracer.WriteInformation("Unable to load resources for file: '{0}'", localisedResourceFile.FullName);
                    continue;
                }

                // add it to the list
                resourceSets.Add(culture, resourceSet);
            }

            if (defaultResourceSet == null)
            {
                Tracer.WriteInformation("No default resource set found");
            }

            return resourceSets;
        }

        /// <summary>
        /// ArgumentException is rethrown and aborts loading; any other error returns null and the
        /// file is skipped.
        /// </summary>
        private static ResXResourceSet LoadResourceSet(FileInfo resourceFile)
        {
            try
            {
                // The assert lets the file be read from partially trusted callers for this call.
                new FileIOPermission(PermissionState.Unrestricted).Assert();
                Tracer.WriteVerbose("Loading resource file: '{0}'", resourceFile.FullName);
                return new ResXResourceSet(resourceFile.FullName);
            }
            catch (ArgumentException ae)
            {
                Tracer.WriteError("Resource file read error '{0}' : {1}", resourceFile.FullName, ae);
                throw new ArgumentException(string.Format(Resources.ResourceFileReadErrorFormat, resourceFile.FullName, ae));
            }
            catch (Exception e)
            {
                Tracer.WriteError("Error loading resource file '{0}': {1}", resourceFile.FullName, e);
            }

            return null;
        }

        private static string MatchPattern(Regex pattern, string value)
        {
            Match match = pattern.Match(value);
            if (!match.Success || match.Groups.Count < 2)
            {
                return null;
            }

            return match.Groups[1].Value;
        }

        private static bool TryGetValue(ResourceSet resourceSet, string key, out string localisedString)
        {
            // A resource that is not a string counts as missing, so lookup moves on to the next
            // culture.
            localisedString = resourceSet.GetObject(key, false) as string;
            return localisedString != null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.WindowsInstaller;

namespace Obrotro.Velbelia.Detection
{
    /// <summary>
    /// Sets ResultProperty to "1" or "0" depending on whether a product is found by ProductCode, or
    /// by UpgradeCode with an optional version or version range.
    /// </summary>
    public class MsiSearch : ISearch
    {
        private IVelbeliaEngine _engine;
        private IMsiProvider _provider;

        public MsiSearch(IVelbeliaEngine engine, XPathNavigator node, IMsiProvider provider)
        {
            _engine = engine;
            _provider = provider;
            // Parsing works on a clone, so the caller's navigator position is left untouched.
            ParseXml(node.Clone());
        }

        private void ParseXml(XPathNavigator node)
        {
            Id = node.GetAttribute("Id", string.Empty);
            ResultProperty = GetResultProperty(node);
            UpgradeCode = node.GetAttribute("UpgradeCode", string.Empty);
            ProductCode = node.GetAttribute("ProductCode", string.Empty);
            ProductVersion = GetVersionAttribute(node, "Version");
            MinVersion = GetVersionAttribute(node, "MinVersion");
            MaxVersion = GetVersionAttribute(node, "MaxVersion");
            AutoRefresh = node.GetAttribute<bool>("AutoRefresh", string.Empty);
        }

        private DetectionVersion GetVersionAttribute(XPathNavigator node, string name)
        {
            string version = node.GetAttribute(name, string.Empty);
            if (!string.IsNullOrEmpty(version))
            {
                // The DetectionVersion constructor only runs on a non-empty value, so a missing
                // attribute gives null, meaning "no constraint".
                return new DetectionVersion(version);
            }

            return null;
        }

        private static string GetResultProperty(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            if (occurrence.MoveToChild("ResultProperty", DetectionExtension.VelbeliaNamespace))
            {
                return occurrence.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets an identifier for this MsiSearch
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this product is or is not installed.
		/// </summary>
		public bool IsPresent { get; private set; }

        /// <summary>
        /// Automatically refresh the search during a state change.
        /// </summary>
        public bool AutoRefresh { get; private set; }

        /// <summary>
        /// Gets the property name to use to store the search result
        /// </summary>
        public string ResultProperty { get; private set; }

        /// <summary>
        /// Gets the ProductCode of the product to be detected (optional, but specify either this
        /// attribute setting, or both UpgradeCode and Version, or skip this to check 
        /// the related product/version of any installed product).
        /// </summary>
        public string ProductCode { get; private set; }

        /// <summary>
        /// Gets the UpgradeCode of the product to be detected (optional, but specify either this
        /// attribute setting or ProductCode; if UpgradeCode is set, either specify Version,
        /// or it will check for the related product/version of any installed product).
        /// </summary>
        public string UpgradeCode { get; private set; }

        /// <summary>
        /// Gets the exact version to check for (i.e. "3.2.1.1") (optional, but if UpgradeCode is specified
        /// without Version, it will check for the related product/version of any installed product).
        /// Do not set MinVersion or MaxVersion with Version.
        /// </summary>
        public DetectionVersion ProductVersion { get; private set; }

        /// <summary>
        /// Gets the minimum version could be considered as a match (i.e. "3.2.1.1") (optional)
        /// </summary>
        public DetectionVersion MinVersion { get; private set; }

        /// <summary>
        /// Gets the maximum version could be considered as a match (i.e. "3.2.1.1") (optional)
        /// </summary>
        public DetectionVersion MaxVersion { get; private set; }

        public void Execute()
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "MsiSearch: {0} - Starting...", Id);

            // Always writes a result, so a failed search overwrites any earlier "1" with "0".
            bool productFound = ProductFound();
            IsPresent = productFound;

            WriteSearchResult(productFound);
        }

        private bool ProductFound()
        {
            try
            {
                // ProductCode takes priority; when it is set, UpgradeCode and all version
                // attributes are ignored.
                if (!string.IsNullOrEmpty(ProductCode))
                {
                    // Look for a specific ProductCode
                    return _provider.IsProductInstalled(ProductCode);
                }

                // Look for an exact Version or a range
                IEnumerable<string> relatedProducts = _provider.GetRelatedProducts(UpgradeCode);
                // An UpgradeCode with no related products falls through to false.
                foreach (string relatedProduct in relatedProducts)
                {
                    // With no version constraints, any related product counts, even one that
                    // IsProductInstalled would reject.
                    if (ProductVersion == null && MinVersion == null && MaxVersion == null)
                    {
                        // No specific version detection: detect by ProductCode or by presence of any
                        // product in the UpgradeCode.
                        return true;
                    }

                    // The version is only read for products reported as installed.
                    if (!_provider.IsProductInstalled(relatedProduct))
                    {
                        // We don't handle the case where the product install state is not local or default.
                        VelbeliaLog.Instance.Write(LogCategory.Debug, 
                                "MsiSearch: {0} - Related product {1} has install state that is not local or default. Cannot get its version, so assuming it is not a match.", Id, relatedProduct);
                        continue;
                    }
                    else
                    {
                        DetectionVersion installedVersion = GetVersion(relatedProduct);
                        // Version wins over MinVersion and MaxVersion when both are given. The
                        // comparison uses ==, so wildcards in Version are honoured.
                        if (ProductVersion != null)
                        {
                            if (ProductVersion == installedVersion)
                            {
                                return true;
                            }

                            // Product found, but hit same-code-but-different-version scenario; so see
                            // if there are any other products in the same UpgradeCode family
                            continue;
                        }
                        else
                        {
                            // Compare version greater than or equal to minimum and less than or equal to maximum,
                            // skip the comparison if its related property is not specified.
                            bool versionGEMinimum = true;
                            // An unset bound is treated as satisfied, so a range can be open at
                            // either end.
                            bool versionLEMaximum = true;

                            if (MinVersion != null)
                            {
                                versionGEMinimum = (installedVersion >= MinVersion);
                            }

                            if (MaxVersion != null)
                            {
                                versionLEMaximum = (installedVersion <= MaxVersion);
                            }

                            if (versionGEMinimum && versionLEMaximum)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Win32Exception ex)
            {
                // Only Win32Exception is caught; other exceptions, such as a failed parse of the
                // version string, go up to the caller.
                VelbeliaLog.Instance.Write(LogCategory.Debug, 
                        "MsiSearch: {0} - Error occured during search. {1} Setup will continue and consider it not installed.", Id, ex.Message);
            }

            return false;
        }

        private void WriteSearchResult(bool searchResult)
        {
            if (string.IsNullOrEmpty(ResultProperty))
            {
                return;
            }

            // The engine stores "1" or "0" as strings; with no ResultProperty, nothing is written.
            _engine.PropertyStore[ResultProperty] = (searchResult ? "1" : "0");
        }

        private DetectionVersion GetVersion(string prodCode)
        {
            string versionString = _provider.GetVersion(prodCode);
            // The DetectionVersion constructor throws if the installer returns a null or empty
            // version.
            return new DetectionVersion(versionString);
        }

    }
}

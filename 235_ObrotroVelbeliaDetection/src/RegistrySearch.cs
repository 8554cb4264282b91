using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Microsoft.Win32;

namespace Obrotro.Velbelia.Detection
{
    /// <summary>
    /// Sets ResultProperty to "1" or "0" and ResultProperty.Value to the found value for a key or
    /// value under Path\Key, optionally searching subkeys and matching an expected value or regex.
    /// </summary>
    public class RegistrySearch : ISearch
    {
        private string _foundValue;
        private IVelbeliaEngine _engine;
        private IDetectionRegistry _reg;

        // unresolved strings from the original requestion so we can recalc even if the string changes later.
        private string _originalPath;
        /// <summary>
        /// The unevaluated originals are kept so that every Execute re-evaluates them against the
        /// current property values.
        /// </summary>
        private string _originalKey;
        private string _originalValueName;

        public RegistrySearch(IVelbeliaEngine engine, XPathNavigator node, IDetectionRegistry reg)
        {
            // This only becomes true once the top-level key opens; each lookup resets it first.
            HasValidPathKey = false;

            _engine = engine;
            _reg = reg;
            ParseXml(node.Clone());
        }

        public string GetValueFromReg()
        {
            // The base key opened here is not closed by this method; only subkeys opened in
            // GetKeyValueName are closed.
            IDetectionRegistry registryKey = _reg.OpenRemoteBaseKey(Hive);
            // With Path "A" and Key "B" this gives "A\B"; a null part becomes an empty segment,
            // for example "A\".
            string registryDynamicPath = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", Path, Key);

            return GetKeyValueName(registryKey, registryDynamicPath);
        }

        private string GetKeyValueName(IDetectionRegistry regKey, string path)
        {
            string value = GetKeyValueName(regKey, path, 0);
            return value;
        }

        public string GetKeyValueName(IDetectionRegistry regKey, string path, int depth)
        {
            string value = null;
            IDetectionRegistry key = null;

            try
            {
                key = regKey.OpenSubKey(path);
                if (key != null)
                {
                    // make sure we only do this for the original path passed in and not subkeys.
                    if (depth == 0)
                    {
                        HasValidPathKey = true;
                    }

                    // A null ValueName only checks that the key exists, and the method returns
                    // null even when the key is found.
                    if (ValueName != null)
                    {
                        object item = key.GetValue(ValueName);
                        if (item == null)
                        {
                            // Depth counts up from 0, so RecurDepth 0 searches no subkeys and
                            // RecurDepth 1 searches only direct children. The first match in
                            // subkey-name order wins.
                            if (depth++ < RecurDepth)
                            {
                                foreach (string subKey in key.GetSubKeyNames())
                                {
                                    value = GetKeyValueName(key, subKey, depth);
                                    if (value != null)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-string registry values are turned into text with ToString.
                            value = item.ToString();
                        }
                    }
                }
            }
            catch (ArgumentNullException)
            {
                // Any failure is logged and returns null, which the search then treats as not
                // found.
                VelbeliaLog.Instance.Write(LogCategory.Info, "RegistrySearch: Failed while searching for {0}. The registry path '{1}' may not be well-formed.", ResultProperty, path);
            }
            catch (ArgumentException)
            {
                VelbeliaLog.Instance.Write(LogCategory.Info, "RegistrySearch: Failed while searching for {0}. The registry path '{1}' may not be well-formed.", ResultProperty, path);
            }
            catch (ObjectDisposedException)
            {
                VelbeliaLog.Instance.Write(LogCategory.Info, "RegistrySearch: Failed while searching for {0}. Internal consistency error.", ResultProperty, path);
            }
            catch (SecurityException)
            {
                VelbeliaLog.Instance.Write(LogCategory.Info, "RegistrySearch: Failed while searching for {0}. Access denied.", ResultProperty);
            }
            catch (IOException)
            {
                VelbeliaLog.Instance.Write(LogCategory.Info, "RegistrySearch: Failed while searching for {0}. I/O error.", ResultProperty);
            }
            catch (UnauthorizedAccessException)
            {
                VelbeliaLog.Instance.Write(LogCategory.Info, "RegistrySearch: Failed while searching for {0}. Access denied.", ResultProperty);
            }
            finally
            {
                if (key != null)
                {
                    // Each opened subkey is closed here, even after an exception.
                    key.Close();
                }
            }

            return value;
        }

        public string GetResultPropertyFromNode(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            if (occurrence.MoveToChild("ResultProperty", DetectionExtension.VelbeliaNamespace))
            {
                return occurrence.Value;
            }

            return null;
        }

        private void ParseXml(XPathNavigator node)
        {
            this.Id = node.GetAttribute("Id", "");
            this.ResultProperty = GetResultPropertyFromNode(node);
            this.Hive = GetHiveFromNode(node);
            this.Path = GetPathFromNode(node);
            this.Key = GetKeyFromNode(node);
            this.ValueName = GetValueNameFromNode(node);
            this.ExpectedValue = GetExpectedValueFromNode(node);
            // A missing RecurDepth attribute means 0, so no subkeys are searched.
            this.RecurDepth = GetRecurDepthFromNode(node);
            this.UseRegex = GetUseRegexFlag(node);
            this.AutoRefresh = node.GetAttribute<bool>("AutoRefresh", string.Empty);

            _originalKey = Key;
            _originalPath = Path;
            _originalValueName = ValueName;
        }

        private bool GetUseRegexFlag(XPathNavigator node)
        {
            XPathNavigator optNode = node.Clone();
            // A missing UseRegex attribute means false, and the value must parse as an XML
            // boolean.
            bool match = optNode.MoveToAttribute("UseRegex", "");
            return (match && optNode.ValueAsBoolean);
        }

        private string GetPathFromNode(XPathNavigator node)
        {
            XPathNavigator optNode = node.Clone();
            return optNode.MoveToAttribute("Path", "") ? optNode.Value : null;
        }

        private string GetKeyFromNode(XPathNavigator node)
        {
            XPathNavigator optNode = node.Clone();
            return optNode.MoveToAttribute("Key", "") ? optNode.Value : null;
        }

        private string GetValueNameFromNode(XPathNavigator node)
        {
            XPathNavigator optNode = node.Clone();
            return optNode.MoveToAttribute("ValueName", "") ? optNode.Value : null;
        }

        public void Execute()
        {
            // Properties must be evaluated before the lookup so the registry path reflects the
            // current engine state.
            ResolveProperties();
            bool foundProduct = ProductFound();

            if (foundProduct)
            {
                // The lookup result is only a precondition; the value checks below decide the
                // final answer.
                foundProduct = false;

                if (ValueName != null)
                {
                    // A missing or empty ExpectedValue accepts any found value.
                    if (String.IsNullOrEmpty(ExpectedValue))
                    {
                        foundProduct = true;
                    }
                    else if (ExpectedValue != null)
                    {
                        if (UseRegex)
                        {
                            // compare against regex
                            try
                            {
                                // Regex matching ignores case, and so does the plain comparison
                                // below, which uses the current culture.
                                Regex validator = new Regex(ExpectedValue, RegexOptions.IgnoreCase);
                                // A regex that fails to compile is logged and counted as not
                                // found, without throwing.
                                foundProduct = validator.IsMatch(_foundValue);
                            }
                            catch (ArgumentException ex)
                            {
                                // do not throw, this could be expected behavior
                                VelbeliaLog.Instance.Write(LogCategory.Error, "{0} failed while checking the found value '{1}' against regular expression '{2}': {3}", Id, _foundValue, ExpectedValue, ex.Message);
                                foundProduct = false;
                            }
                        }
                        else
                        {
                            // compare equal
                            foundProduct = ExpectedValue.Equals(_foundValue, StringComparison.CurrentCultureIgnoreCase);
                        }
                    }
                }
                else if (HasValidPathKey)
                {
                    // we are searching for the existence of registry entries (keys) and Value is null
                    foundProduct = true;
                }
            }

            IsPresent = foundProduct;
            WriteSearchResult(foundProduct);
        }

        /// <summary>
        /// method to resolve any property settings need to before running the rest of the controller.
        /// </summary>
        private void ResolveProperties()
        {
            Path = Expression.EvaluateString(_originalPath);
            Key = Expression.EvaluateString(_originalKey);
            ValueName = Expression.EvaluateString(_originalValueName);
        }

        public bool ProductFound()
        {
            bool foundProduct = false;
            HasValidPathKey = false;
            _foundValue = GetValueFromReg();

            // With an empty ValueName the default value is read, and a non-null value counts even
            // when it is empty.
            if (_foundValue != null && string.IsNullOrEmpty(ValueName))
            {
                foundProduct = true;
            }
            else if (!String.IsNullOrEmpty(_foundValue))
            {
                foundProduct = true;
            }
            else if (ValueName == null && HasValidPathKey)
            {
                foundProduct = true;
            }

            return foundProduct;
        }

        private void WriteSearchResult(bool searchResult)
        {
            if (string.IsNullOrEmpty(ResultProperty))
            {
                return;
            }

            _engine.PropertyStore[ResultProperty] = (searchResult ? "1" : "0");
            // The found value is written next to the flag; it may be null when nothing was found.
            _engine.PropertyStore[ResultProperty + ".Value"] = _foundValue;

            VelbeliaLog.Instance.Write(LogCategory.Debug, "{0} = {1}", ResultProperty, searchResult);
        }

        #region Get Nodes

        public string GetExpectedValueFromNode(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            return occurrence.MoveToAttribute("ExpectedValue", "") ? occurrence.Value : null;
        }

        public int GetRecurDepthFromNode(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            // ValueAsInt throws on text that is not an integer.
            return occurrence.MoveToAttribute("RecurDepth", "") ? occurrence.ValueAsInt : 0;
        }

        private RegistryHive GetHiveFromNode(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            if (occurrence.MoveToAttribute("Hive", ""))
            {
                // Parsing ignores case, and an unknown hive name throws.
                string s = occurrence.ToString();
                RegistryHive hive = (RegistryHive)Enum.Parse(typeof(RegistryHive), s, true);
                return hive;
            }

            // A missing Hive attribute gives the first RegistryHive member, which is ClassesRoot.
            return default(RegistryHive);
        }

        #endregion

        /// <summary>
        /// Gets an identifier for this RegistrySearch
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
        /// Gets the registry path to look for product in. (optional)
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the name of the child registry key (relative to Path) or 
        /// specific registry key to check for the version value entry (optional)
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Gets the name of the registry value entry to check for to determine if product is present or not. (optional)
        /// </summary>
        public string ValueName { get; private set; }

        /// <summary>
        /// Gets the value of the registry entry to check against. (optional)
        /// </summary>
        public string ExpectedValue { get; private set; }

        /// <summary>
        /// Gets the depth to recur down regkey subkeys when looking for ValueName.
        /// </summary>
        public int RecurDepth { get; private set; }

        /// <summary>
        /// Gets the registry hive to look at
        /// </summary>
        public RegistryHive Hive { get; private set; }

        /// <summary>
        /// Gets a flag to indicate whether or not to interpret the ExpectedValue as a regular expression
        /// </summary>
        public bool UseRegex { get; private set; }

        /// <summary>
        /// Gets a flag to indicate if this seach has a valid path/key registry pair.
        /// </summary>
        public bool HasValidPathKey { get; private set; }
    }
}

/*
 * Finds the resx file for the current culture in the engine configuration, loads it and answers
 * key lookups against it. Initialize registers the "x" prefix for the Velbelia namespace, records
 * the thread culture and creates an empty document. The "config_ready" event then runs
 * LoadResources, which picks the Resource element whose Culture matches case-insensitively, falls
 * back to en-US, and loads its Source file. GetString, GetFileRef and ContainsKey query that
 * document with XPath, so before a load they return null or false. ValidateConfigXml separately
 * checks that each configured Source path exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Threading;

using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Resource
{
    [ExtensionInfo(ExtensionType.RESOURCE)]
    public class ResourceExtension : VelbeliaExtension, IResourceManager
    {
        public const string VelbeliaNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";

        private const string xCaseInsensitiveCompare = "translate({0}, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '{1}'";
        /// <summary>
        /// The placeholder gets a culture name already lowercased, and translate lowercases the
        /// attribute's ASCII letters, so "en-US" and "EN-us" both match "en-us".
        /// </summary>
        private const string xFindResourceElement = "//x:Resource[translate(@Culture, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = '{0}']";
        private const string xFindenUSResourceElement = "//x:Resource[translate(@Culture, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'en-us']";
        private const string xFindResourceByName = "//data[@name='{0}']";
        /// <summary>
        /// Only data entries whose type attribute equals this exact string count as file
        /// references.
        /// </summary>
        private const string xFindFileRefByName = "//data[@name='{0}' and @type='System.Resources.ResXFileRef, System.Windows.Forms']";

        private XmlDocument resxDoc;
        /// <summary>
        /// GetFileRef takes this file's directory to resolve relative reference paths.
        /// </summary>
        private string resxPath = "";
        private CultureInfo currentCulture;

        /// <summary>
        /// Static, so every instance shares it; Initialize must run before ValidateConfigXml or
        /// LoadResources, because their queries use the "x" prefix registered there.
        /// </summary>
        public static XmlNamespaceManager NamespaceManager { get; set; }

        public void ValidateConfigXml()
        {
            string xFindResources = "//x:Resource";

            XPathNavigator navigator = Engine.Configuration.CreateNavigator();
            XPathNodeIterator iterator = navigator.Select(xFindResources, NamespaceManager);

            if (iterator.Count == 0) return;

            while (iterator.MoveNext())
            {
                // File.Exists resolves a relative Source against the process working directory,
                // and the first missing file throws.
                string path = iterator.Current.GetAttribute("Source", "");
                if (!(File.Exists(path)))
                {
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.Append("Could not find the resource file: ");
                    errorMessage.Append(path);
                    throw new VelbeliaException(errorMessage.ToString());
                }
            }
        }

        public override void Initialize()
        {
            NamespaceManager = new XmlNamespaceManager(Engine.Configuration.NameTable);
            NamespaceManager.AddNamespace("x", VelbeliaNamespace);

            // The culture is captured once here, so later changes to the thread culture don't
            // change which file LoadResources picks.
            currentCulture = Thread.CurrentThread.CurrentCulture;
            Culture = currentCulture.Name;
            resxDoc = new XmlDocument();
        }

        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            switch (eventName)
            {
                // Loading waits for this event rather than running in Initialize, since the
                // Resource elements are read from Engine.Configuration.
                case "config_ready":
                    LoadResources();
                    break;
            }
        }

        private void LoadResources()
        {
            // For a culture named "de-DE" this yields a match on 'de-de', which also finds
            // Culture="DE-de".
            string xFindResourceElementIg = string.Format(
                System.Globalization.CultureInfo.InvariantCulture, 
                xFindResourceElement, 
                currentCulture.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture));
            XmlNode node = Engine.Configuration.SelectSingleNode(xFindResourceElementIg, NamespaceManager);

            try
            {
                if (node != null)
                {
                    // A matching element without a Source attribute makes the indexer return null,
                    // and the NullReferenceException below reports it with the element's XML.
                    resxPath = node.Attributes["Source"].Value;
                }
                else
                {
                    node = Engine.Configuration.SelectSingleNode(xFindenUSResourceElement, NamespaceManager);
                    if (node != null)
                    {
                        resxPath = node.Attributes["Source"].Value;
                    }
                    else
                    {
                        StringBuilder message = new StringBuilder();
                        message.Append("No resource file was given for the current locale (");
                        message.Append(currentCulture.Name);
                        message.Append(") or fallback locale (en-US).");
                        VelbeliaLog.Instance.Write(message.ToString());
                        // Returning leaves resxDoc empty, so later lookups give null or false
                        // instead of throwing.
                        return;
                    }
                }

                // Stored as a full path so that GetFileRef's GetDirectoryName yields an absolute
                // directory.
                resxPath = Path.GetFullPath(resxPath);
                resxDoc.Load(resxPath);
            }
            catch (NullReferenceException e)
            {
                String message = "There may be an error in your XML: ";

                if (node != null)
                {
                    message += Environment.NewLine + node.OuterXml;
                }
                VelbeliaException exc = new VelbeliaException(message, e);
                throw exc;
            }
            catch (ArgumentException e)
            {
                string message = "Could not find the resource file with the given path: '" + resxPath + "'";
                VelbeliaException exc = new VelbeliaException(message, e);
                throw exc;
            }
        }

        public string GetString(string key)
        {
            string xFindResourceByNamwIg = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                xFindResourceByName,
                key);
            XmlNode node = resxDoc.SelectSingleNode(xFindResourceByNamwIg);

            if (node != null)
            {
                XPathNavigator navigator = node.CreateNavigator();

                // A resx data element keeps its text in a child "value" element with no namespace.
                if (navigator.MoveToChild("value", ""))
                {
                    string value = navigator.Value;
                    // Callers receive the result of Expression.EvaluateString, not the raw resx
                    // text.
                    value = Expression.EvaluateString(value);

                    return value;
                }
            }

            return null;
        }

        public string GetFileRef(string key)
        {
            string xFindFileRefByNameIg = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                xFindFileRefByName,
                key);

            XmlNode node = resxDoc.SelectSingleNode(xFindFileRefByNameIg);

            if (node != null)
            {
                XPathNavigator navigator = node.CreateNavigator();

                if (navigator.MoveToChild("value", ""))
                {
                    string refPath;
                    // ResXFileRef values look like "img\logo.png;System.Drawing.Bitmap,
                    // System.Drawing", and the part before the first ';' is the path; an index of
                    // -1 (no ';') or 0 keeps the whole value.
                    int index = navigator.Value.IndexOf(';');

                    if (index <= 0)
                    {
                        refPath = navigator.Value;
                    }
                    else
                    {
                        refPath = navigator.Value.Substring(0, index);
                    }

                    // With resxPath "C:\app\res\strings.resx" and refPath "img\logo.png" this
                    // gives "C:\app\res\img\logo.png"; Path.Combine returns a rooted refPath
                    // unchanged.
                    return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(resxPath), refPath);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for every key.
        /// </summary>
        public object GetObject(string key)
        {
            return null;
        }

        public bool ContainsKey(string key)
        {
            string xFindResourceByNameIg = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                xFindResourceByName, 
                key);

            // Any data element with this name counts, file references included, the same set
            // GetString searches.
            XmlNode node = resxDoc.SelectSingleNode(xFindResourceByNameIg);


            if (node != null)
            {
                return true;
            }

            return false;
        }

        public string Culture { get; set; }
    }
}

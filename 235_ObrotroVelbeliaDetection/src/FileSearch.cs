/*
 * Holds one file search read from a configuration node and runs it on demand. Each Execute
 * re-evaluates the stored root and file-name expressions, walks the directory tree from the root
 * to a limited depth, and writes "1" or "0" to the engine property store. The recursion shares the
 * _depth field: it is reset when the walk starts at Root, and raised and lowered around each
 * level. Directories that cannot be read count as not containing the file, and the walk goes on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Detection
{
    public class FileSearch : ISearch
    {
        private IVelbeliaEngine _engine;
        private int _depth;
        private string _originalRoot;
        private string _originalFileName;

        public FileSearch(IVelbeliaEngine engine, XPathNavigator node)
        {
            _engine = engine;
            // Parsing works on a copy, so the caller's navigator keeps its position during the
            // factory's node loop.
            ParseXml(node.Clone());
        }

        private void ParseXml(XPathNavigator node)
        {
            this.Id = node.GetAttribute("Id", "");
            this.ResultProperty = GetResultProperty(node);
            this.Root = node.GetAttribute("Root", "");
            this.FileName = node.GetAttribute("FileName", "");
            this.RecurDepth = GetRecurDepth(node);
            this.FileVersion = GetVersion(node);
            this.AutoRefresh = node.GetAttribute<bool>("AutoRefresh", string.Empty);

            // The unresolved strings are kept so every Execute re-evaluates them, and Root and
            // FileName only ever hold the latest resolved values.
            _originalRoot = Root;
            _originalFileName = FileName;
        }

        private static int GetRecurDepth(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            // Defaults to 1, and the walk starts at depth 1, so by default only Root itself is
            // searched. ValueAsInt throws if the attribute is not an integer.
            return occurrence.MoveToAttribute("RecurDepth", "") ? occurrence.ValueAsInt : 1;
        }

        private static Version GetVersion(XPathNavigator node)
        {
            string ver = node.GetAttribute("Version", "");
            // A missing or empty attribute yields null, which turns off version filtering. A
            // malformed string makes the Version constructor throw during construction.
            return (!string.IsNullOrEmpty(ver)) ? new Version(ver) : null;
        }

        private string GetResultProperty(XPathNavigator node)
        {
            XPathNavigator occurrence = node.Clone();
            if (occurrence.MoveToChild("ResultProperty", DetectionExtension.VelbeliaNamespace))
            {
                return occurrence.Value;
            }

            // An empty name makes SetResultProperty skip writing.
            return "";
        }

        /// <summary>
        /// Gets an identifier for this FileSearch
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this file is or is not present.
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
        /// Gets the directory to start searching from
        /// </summary>
        public string Root { get; private set; }

        /// <summary>
        /// Gets the name of the file to search for
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the depth to recur down folders from the Root when looking for the file
        /// </summary>
        public int RecurDepth { get; private set; }

        /// <summary>
        /// Gets a Version object with which to filter the found versions of FileName
        /// </summary>
        public Version FileVersion { get; private set; }

        public void Execute()
        {
            ResolveProperties();
            // Root must be resolved first, because SearchDirectory compares its argument with Root
            // to reset the depth counter.
            bool searchResult = SearchDirectory(Root);
            IsPresent = searchResult;
            SetResultProperty(searchResult);
        }

        private void ResolveProperties()
        {
            Root = Expression.EvaluateString(_originalRoot);
            FileName = Expression.EvaluateString(_originalFileName);
        }

        private void SetResultProperty(bool searchResult)
        {
            if (string.IsNullOrEmpty(ResultProperty))
            {
                return;
            }

            _engine.PropertyStore[ResultProperty] = (searchResult ? "1" : "0");
        }

        private bool SearchDirectory(string dir)
        {
            // Only the top-level call resets the counter, so a previous run's depth cannot carry
            // over.
            if (dir == Root)
            {
                _depth = 1;
            }

            bool searchResult = FileExistsIn(dir);

            // Descends only when nothing was found here and the level limit allows it. With
            // RecurDepth 3, Root is searched at depth 1, its subdirectories at 2, their
            // subdirectories at 3, and no further.
            if (!searchResult && _depth < RecurDepth)
            {
                _depth++;

                foreach (string subDir in GetDirectoriesIn(dir))
                {
                    if (SearchDirectory(subDir))
                    {
                        searchResult = true;
                        // The first match anywhere ends the walk.
                        break;
                    }
                }

                // Restores the level so the caller's remaining sibling directories are searched at
                // the right depth.
                _depth--;
            }

            return searchResult;
        }

        private static string[] GetDirectoriesIn(string dir)
        {
            try
            {
                return Directory.GetDirectories(dir);
            }
            catch (IOException)
            {
                // Ignore
            }
            catch (UnauthorizedAccessException)
            {
                // Ignore
            }
            catch (ArgumentException)
            {
                // Ignore
            }

            // An unreadable or invalid directory yields no subdirectories, so the walk simply
            // skips it.
            return new string[] { };
        }

        private bool FileExistsIn(string dir)
        {
            try
            {
                // FileName is used as a search pattern, so "*" and "?" wildcards match any file
                // they fit.
                string[] files = Directory.GetFiles(dir, FileName);
                if (files.Length == 0)
                {
                    return false;
                }

                if (FileVersion == null)
                {
                    // Done!  File has been found
                    return true;
                }

                // Otherwise, check version info
                foreach (string file in files)
                {
                    Version fileVer = GetVersion(file);
                    // Version equality compares all four parts. A configured "1.2" leaves Build
                    // and Revision undefined, so it does not equal a file version 1.2.0.0.
                    if (fileVer == FileVersion)
                    {
                        return true;
                    }
                }
            }
            catch (IOException)
            {
                // Ignore
            }
            catch (UnauthorizedAccessException)
            {
                // Ignore
            }
            catch (ArgumentException)
            {
                // Ignore
            }

            // Reached when no file had the requested version, or when reading the directory threw.
            return false;
        }

        private Version GetVersion(string file)
        {
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file);
            // Builds all four parts from the file's version resource.
            return new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
        }
    }
}

/*
 * Saves the engine's property store to an answer file, or reads one back into it, when the
 * "save_propertystore" or "load_propertystore" events are broadcast. Every other event name is
 * ignored. The file path comes from the event's "FilePath" argument. When the arguments are null,
 * it comes from the "AnswerFilePath" property, or else from a default under ProgramData. Each path
 * is passed through Expression.EvaluateString before use. I/O, access and bad-path failures are
 * logged rather than thrown, so a failed save or load never interrupts the broadcast.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;

namespace Obrotro.Velbelia.AnswerFile
{
    /// <summary>
    /// Provides the ability to save and load a PropertyStore to/from a file.
    /// </summary>
    [ExtensionInfo(ExtensionType.StartupIndicator)]
    internal class AnswerFileExtension : VelbeliaExtension
    {
        /// <summary>
        /// Used only when the property store has no "AnswerFilePath" entry, and only after
        /// Expression.EvaluateString has processed it; Engine stores environment variables under
        /// upper-cased "Env." keys such as "Env.PROGRAMDATA".
        /// </summary>
        private const string DefaultAnswerFilePath = @"[Env.PROGRAMDATA]\Obrotro\VELBELIAUninstall";
        /// <summary>
        /// No setup is needed; all work happens in HandleEvent.
        /// </summary>
        public override void Initialize()
        {
            // Do nothing.
        }

        /// <summary>
        /// Engine broadcasts every event to every extension, so unrelated names reach this switch
        /// and fall through without effect.
        /// </summary>
        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            string path = string.Empty;

            switch (eventName)
            {
                case "save_propertystore":
                    // When validation fails, for example arguments present but without "FilePath",
                    // the save is skipped and only a log entry is written.
                    if (EventArgsValid(eventArgs, out path))
                    {
                        Save(path, this.Engine.PropertyStore);
                    }
                    break;
                case "load_propertystore":
                    // Same validation as for saving, so load and save resolve the path identically
                    // for the same arguments.
                    if (EventArgsValid(eventArgs, out path))
                    {
                        Load(path, this.Engine.PropertyStore);
                    }
                    break;
            }
        }

        /// <summary>
        /// Load a Property Store from an answer file at path.
        /// </summary>
        /// <param name="path">Relative, or absolute path to answer file.</param>
        /// <param name="propertyStore">Property Store to load answer file into.</param>
        public static void Load(string path, IDictionary<string, string> propertyStore)
        {
            // A null store is a programming error and throws, whereas a missing file is treated as
            // normal and only logged.
            if (propertyStore == null)
            {
                throw new ArgumentNullException("propertyStore", "The property store cannot be null.");
            }

            // A first run with no answer file ends here quietly, leaving the store unchanged.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "Could not find the answer file '{0}'. Skipping the load operation.", path);
                return;
            }

            // Declared outside the try so the finally block can close it even if Deserialize
            // throws; exceptions other than the three caught still propagate after the close.
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(path);
                PropertyStoreSerializer.Deserialize(reader, propertyStore);
            }
            catch (ArgumentException)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "The answer file path '{0}' is invalid. Answer file will not be loaded.", path);
            }
            catch (IOException ex)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "Could not load the answer file at '{0}'. {1}", path, ex.Message);
            }
            catch (UnauthorizedAccessException)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "Could not load the answer file at '{0}'. Access denied.", path);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Save a Property Store to an answer file.
        /// </summary>
        /// <param name="path">Relative, or absolute path to answer file.</param>
        /// <param name="propertyStore">Property Store to save containing the values to save in the answer file.</param>
        public static void Save(string path, IDictionary<string, string> propertyStore)
        {
            // Unlike Load, an empty path throws here instead of being logged.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("The path to the VELBELIA answer file cannot be null or empty.", "path");
            }

            if (propertyStore == null)
            {
                throw new ArgumentNullException("propertyStore", "The property dictionary to be saved to the answer file cannot be null.");
            }

            StreamWriter writer = null;
            try
            {
                // StreamWriter does not create missing folders, so without this step a fresh
                // ProgramData location would fail with a DirectoryNotFoundException, which is an
                // IOException.
                CreateDirectory(path);
                // This constructor overwrites any existing file, so each save replaces the
                // previous answer file entirely.
                writer = new StreamWriter(path);
                PropertyStoreSerializer.Serialize(writer, propertyStore);
            }
            catch (ArgumentException)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "The answer file path '{0}' is invalid. Answer file will not be saved.", path);
            }
            catch (IOException ex)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "Could not create the answer file at '{0}'. {1}", path, ex.Message);
            }
            catch (UnauthorizedAccessException)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "Could not create the answer file at '{0}'. Access denied.", path);
            }
            catch (SecurityException ex)
            {
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "Could not create the answer file at '{0}'. {1}", path, ex.Message);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Returns true with a default path when eventArgs is null. It returns false, after
        /// logging, when the dictionary lacks "FilePath". Otherwise the value is cast to string and
        /// evaluated, so a non-string value makes the cast throw.
        /// </summary>
        private bool EventArgsValid(Dictionary<string, object> eventArgs, out string path)
        {
            path = string.Empty;

            bool isValid = true;
            if (eventArgs == null)
            {
                path = FindAnswerFilePath();
                return true;
            }

            if (!eventArgs.ContainsKey("FilePath"))
            {
                isValid = false;
                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, "AnswerFileExtension: The broadcast event had invalid arguments. Skipping the requested operation.");
            }
            else
            {
                path = Expression.EvaluateString((string)eventArgs["FilePath"]);
            }

            return isValid;
        }

        /// <summary>
        /// A stored "AnswerFilePath" takes precedence over the default, and both go through the
        /// same expression evaluation.
        /// </summary>
        private string FindAnswerFilePath()
        {
            string path = string.Empty;

            if (this.Engine.PropertyStore.TryGetValue( "AnswerFilePath",  out path))
            {
                path = Expression.EvaluateString(path);
            }
            else
            {
                path = Expression.EvaluateString(DefaultAnswerFilePath);
            }

            return path;
        }

        /// <summary>
        /// For a bare file name such as "answers.txt", GetDirectoryName returns an empty string, so
        /// nothing is created and the file lands in the current directory.
        /// Directory.CreateDirectory also builds any missing intermediate folders.
        /// </summary>
        private static void CreateDirectory(string path)
        {
            string directoryPath = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}

/*
 * Merges an XML merge file into an existing configuration file through XmlModifier.Process, and
 * keeps an in-memory copy of the configuration so a rollback can restore it. CheckPrerequisites
 * must run before Execute. It fails when the configuration file is missing and records in
 * MergeFileExists whether the merge file is there. Execute does nothing while that flag is false,
 * which is also its default. Execute copies the configuration bytes into ConfigFileContents before
 * merging, and RollBack writes those bytes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Xml.Modifier;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration
{
    /// <summary>
    /// The merge configuration step takes a merge file and a configuration file and merges the two
    /// together.
    /// </summary>
    public class MergeConfigurationStep : DeploymentStep
    {
        #region properties
        /// <summary>
        /// Copy of the configuration file taken just before the merge. It stays null when Execute
        /// skips the merge, and RollBack then restores nothing.
        /// </summary>
        protected MemoryStream ConfigFileContents { get; set; }

        protected bool AllowRollback { get; set; }

        protected string ConfigurationFile { get; set; }

        protected string MergeFile { get; set; }

        protected bool SkipMissingFiles { get; set; }

        /// <summary>
        /// Set only by CheckPrerequisites and read by Execute to decide whether to merge.
        /// </summary>
        protected bool MergeFileExists { get; set; }
        #endregion properties
        #region constructor
        public MergeConfigurationStep(string fullMergeFilePath, string fullConfigFilePath, bool skipMissingMergeFile)
        {
            if (String.IsNullOrEmpty(fullMergeFilePath))
            {
                throw new ArgumentOutOfRangeException("fullMergeFilePath");
            }
            this.ConfigurationFile = fullConfigFilePath;
            this.MergeFile = fullMergeFilePath;
            this.AllowRollback = true;
            this.SkipMissingFiles = skipMissingMergeFile;
        }

        public override void CheckPrerequisites()
        {
            System.Diagnostics.Trace.WriteLine(string.Format("[MergeConfigurationStep] Check prerequisites: Configuration file: {0} Merge file: {1}",
                                                                this.ConfigurationFile, this.MergeFile));
            if (File.Exists(this.ConfigurationFile) == false)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("The configuration file: {0} could not be found", this.ConfigurationFile));
                throw new FileNotFoundException(this.ConfigurationFile, this.ConfigurationFile);
            }

            this.MergeFileExists = File.Exists(this.MergeFile);
            if (this.MergeFileExists == false)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("The merge file: {0} could not be found", this.MergeFile));
                // With SkipMissingFiles true, a missing merge file is only traced, and Execute
                // later skips the merge instead of failing.
                if (this.SkipMissingFiles == false)
                {
                    throw new FileNotFoundException(this.MergeFile, this.MergeFile);
                }
            }
        }
        #endregion constructor
        #region DeploymentStep Members

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine("[MergeConfigurationStep] Execute starts");

            if (this.MergeFileExists == false)
            {
                System.Diagnostics.Trace.WriteLine("[MergeConfigurationStep] The merge file does not exist, do nothing...");
                return; // if the file doesnt exist, we are done...
            }

            // read the file to a memory stream
            using (Stream fileStream = new FileStream(this.ConfigurationFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The whole file is read into one buffer sized from the stream length, so the copy
                // holds the configuration as it was before XmlModifier rewrites it.
                byte[] contentBuffer = new byte[fileStream.Length];
                fileStream.Read(contentBuffer, 0, (int)fileStream.Length);
                this.ConfigFileContents = new MemoryStream(contentBuffer);
            }

            // do the merge
            XmlModifier.Process(this.ConfigurationFile, MergeFile);
            
            System.Diagnostics.Trace.WriteLine("[MergeConfigurationStep] Execute ends");
        }

        public override void RollBack()
        {
            if (AllowRollback)
            {
                System.Diagnostics.Trace.WriteLine("MergeConfigurationStep:Rollback starts");
                try
                {
                    if (ConfigFileContents != null)
                    {
                        System.Diagnostics.Trace.WriteLine("Restoring copy of config file contents to file " + this.ConfigurationFile);

                        // put the content back...
                        if (!File.Exists(this.ConfigurationFile))
                        {
                            System.Diagnostics.Trace.WriteLine("The config file is missing. Creating a new one.");
                            // Dispose releases the handle that File.Create returns, so the
                            // FileStream opened below with FileMode.Open can reach the new empty
                            // file.
                            File.Create(this.ConfigurationFile).Dispose();
                        }

                        using (FileStream outputStream = new FileStream(this.ConfigurationFile, FileMode.Open, FileAccess.Write))
                        {
                            outputStream.Seek(0, SeekOrigin.Begin);
                            // SetLength trims any extra bytes the merge added. With a 1500 byte
                            // merged file and a 1200 byte copy, the file is cut to 1200 bytes and
                            // the copy then fills it from the start.
                            outputStream.SetLength(ConfigFileContents.Length);
                            ConfigFileContents.WriteTo(outputStream);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Failures are traced and swallowed, so RollBack itself does not throw.
                    System.Diagnostics.Trace.WriteLine("MergeConfigurationStep:Rollback encountered exception: " + exc);
                }

                System.Diagnostics.Trace.WriteLine("MergeConfigurationStep:Rollback ends");
            }
        }
        #endregion deploymentstep members
    }
}

/*
 * PowerShell cmdlet Set-DSTraceLevel, which sets trace levels in configuration files through
 * ConfigurationTraceUpdater. It works on one feature instance, on all root instances, or on an
 * explicit configuration file, depending on the parameter set. ProcessRecord resolves the mode,
 * opens a cmdlet tracer named after the target, and dispatches. Per-instance work goes through
 * SetFeatureInstanceTraceLevel, which derives the config, trace and optional backup paths from the
 * instance. Failures are written as non-terminating error records, so one bad instance or pipeline
 * item does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tracing
{
    [Cmdlet(VerbsCommon.Set, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetDSTraceLevel : DSCmdletBase
    {
        /// <summary>
        /// Hides the base Noun; the Cmdlet attribute uses it, so the command is Set-DSTraceLevel.
        /// </summary>
        public new const string Noun = "DSTraceLevel";
        private const string SingleInstanceParameterSet = "SingleInstance";
        private const string AllInstancesParameterSet = "AllInstances";
        private const string ConfigurationFileParameterSet = "ConfigurationFile";

        [ValidateNotNullOrEmpty]
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = SingleInstanceParameterSet)]
        public IFeatureInstance FeatureInstance { get; set; }

        /// <summary>
        /// Only the presence of All matters: it selects the AllInstances set, and its value is
        /// never read.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AllInstancesParameterSet)]
        public SwitchParameter All { get; set; }

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ConfigurationFileParameterSet)]
        [ValidateNotNullOrEmpty]
        public string ConfigFile { get; set; }

        /// <summary>
        /// Has no parameter set, so it is required in every mode; Off removes the trace listener.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false)]
        public TraceLevel TraceLevel { get; set; }

        /// <summary>
        /// Backup and NoTraceFile belong to every set but are read only on the per-instance path;
        /// ConfigFile mode uses TraceFile and BackupFile instead.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false)]
        public SwitchParameter Backup { get; set; }

        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false)]
        public SwitchParameter NoTraceFile { get; set; }

        /// <summary>
        /// When omitted in ConfigFile mode, the trace listener is removed rather than added.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ConfigurationFileParameterSet)]
        public string TraceFile { get; set; }

        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ConfigurationFileParameterSet)]
        public string BackupFile { get; set; }

        private enum Mode { SingleInstance, AllInstances, ConfigFile };

        /// <summary>
        /// Maps the parameter set to a Mode and builds the tracer name, e.g. "SingleInstance 42" or
        /// "ConfigurationFile web.config". An unknown set throws InvalidOperationException.
        /// </summary>
        private Mode GetMode(out string traceTargetName)
        {
            if (ParameterSetName.Equals(SingleInstanceParameterSet))
            {
                traceTargetName = "SingleInstance " + FeatureInstance.Id;
                return Mode.SingleInstance;
            }
            if (ParameterSetName.Equals(AllInstancesParameterSet))
            {
                traceTargetName = AllInstancesParameterSet;
                return Mode.AllInstances;
            }
            if (ParameterSetName.Equals(ConfigurationFileParameterSet))
            {
                traceTargetName = "ConfigurationFile " + new FileInfo(ConfigFile).Name;
                return Mode.ConfigFile;
            }
            throw new InvalidOperationException(ParameterSetName);
        }

        protected override void ProcessRecord()
        {
            string traceTargetName;
            Mode mode;

            try
            {
                // If resolving the mode fails, the error is traced with a default tracer and
                // reported, and the method returns before any file is touched.
                mode = GetMode(out traceTargetName);
            }
            catch (Exception e)
            {
                using (var tracer = CreateCmdletTracer())
                {
                    System.Diagnostics.Trace.WriteLine(e);
                    var er = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                    return;
                }
            }
            using (var tracer = CreateCmdletTracer(traceTargetName))
            {
                try
                {
                    WriteVerbose("Running in mode: " + Enum.GetName(typeof(Mode), mode));
                    switch (mode)
                    {
                        case Mode.SingleInstance:
                            // Makes sure the trace folder exists before trace or backup paths
                            // inside it are used.
                            ConfigurationTraceUpdater.EnsureTraceDirectoryExists();
                            SetFeatureInstanceTraceLevel(FeatureInstance, TraceLevel);
                            break;
                        case Mode.AllInstances:
                            ConfigurationTraceUpdater.EnsureTraceDirectoryExists();
                            // Only root instances are visited; child instances are not updated.
                            foreach (var rootInstance in GetRootInstances())
                            {
                                SetFeatureInstanceTraceLevel(rootInstance, TraceLevel);
                            }
                            break;
                        case Mode.ConfigFile:
                            // A missing file is reported before any backup is attempted.
                            if (string.IsNullOrEmpty(ConfigFile) || !File.Exists(ConfigFile))
                            {
                                throw new FileNotFoundException(ConfigFile, ConfigFile);
                            }
                            // The copy refuses to overwrite an existing backup and runs before the
                            // edit, so the backup holds the original content.
                            if (!string.IsNullOrEmpty(BackupFile))
                            {
                                if (File.Exists(BackupFile))
                                {
                                    throw new FileOverwriteException{SourceFile = ConfigFile, TargetFile = BackupFile};
                                }
                                WriteVerbose("Backing up file from '{0}' to '{1}'", ConfigFile, BackupFile);
                                File.Copy(ConfigFile, BackupFile);
                            }
                            ConfigurationTraceUpdater.SetConfigurationFileTraceLevel(ConfigFile, TraceLevel, TraceFile);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception e)
                {
                    // Reported as a non-terminating error, so pipeline processing continues with
                    // the next input.
                    System.Diagnostics.Trace.WriteLine(e);
                    var er = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                }
            }
        }

        /// <summary>
        /// Asks the controller for child instances with a null parent, then keeps only those whose
        /// ParentInstance is the empty Guid.
        /// </summary>
        private static IEnumerable<IFeatureInstance> GetRootInstances()
        {
            var framework = Install.DSRegistry.GetRegistry();
            var controller = framework.FrameworkController;
            var roots = controller.GetChildInstances(null);
            return roots.Where(i => i.ParentInstance.Equals(Guid.Empty));
        }

        /// <summary>
        /// Runs in order: an instance with no config path is skipped with a verbose note, not an
        /// error; a configured but missing file is an error. The trace path is computed unless
        /// NoTraceFile is set, and a backup is made before the edit. Its own catch means that in
        /// AllInstances mode a failing instance is reported and the loop continues.
        /// </summary>
        private void SetFeatureInstanceTraceLevel(IFeatureInstance featureInstance, TraceLevel traceLevel)
        {
            try
            {
                var featureInst = GetFeatureInstanceDescription(featureInstance);
                var tlString = GetTraceLevelString(traceLevel);
                WriteVerbose("Trying to set config for feature instance {0} to {1}", featureInst, tlString);
                
                var configFilePath = ConfigurationTraceUpdater.GetFeatureInstanceConfigFilePath(featureInstance);
                if (string.IsNullOrEmpty(configFilePath))
                {
                    WriteVerbose("The feature instance {0} has no config file ", featureInst);
                    return;
                }

                if (!File.Exists(configFilePath))
                {
                    var msg = $"The configuration file for the feature instance {featureInst} could not be found";
                    throw new FileNotFoundException(msg, configFilePath);
                }

                var traceFile = NoTraceFile ? null : ConfigurationTraceUpdater.GetFeatureInstanceTraceFilePath(featureInstance);

                if (Backup)
                {
                    var backupFile = ConfigurationTraceUpdater.GetFeatureInstanceBackupFilePath(featureInstance);
                    if (File.Exists(backupFile))
                    {
                        throw new FileOverwriteException {SourceFile = configFilePath, TargetFile = backupFile};
                    }
                    WriteVerbose("Backing up file from '{0}' to '{1}", configFilePath, backupFile);
                    File.Copy(configFilePath, backupFile);
                }
                ConfigurationTraceUpdater.SetConfigurationFileTraceLevel(configFilePath, traceLevel, traceFile);
            }
            catch (Exception e)
            {
                var er = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(er);
            }
        }

        /// <summary>
        /// Produces text such as "42 (ClassName)" for verbose messages.
        /// </summary>
        private static string GetFeatureInstanceDescription(IFeatureInstance f)
        {
            var featureClass = f.FrameworkController.GetClass(f.ClassType);
            return $"{f.Id} ({featureClass.Name})";
        }

        private static string GetTraceLevelString(TraceLevel tl)
        {
            return Enum.GetName(typeof(TraceLevel), tl);
        }

        /// <summary>
        /// Runs the message through string.Format before handing it to the base cmdlet's verbose
        /// stream.
        /// </summary>
        private void WriteVerbose([System.ComponentModel.Localizable(false)] string format, params object[] args)
        {
            base.WriteVerbose(string.Format(format, args));
        }
    }
}

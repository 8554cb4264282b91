/*
 * Makes configuration changes by running ConfigurationReplication cmdlets. Each public method
 * builds command objects, registers the module on a new CommandRunnerFactory, creates a runner and
 * runs the command. Installs run one package at a time, removal runs as one batch, and each new
 * instance takes two runs: create, then set properties. DSRegistry.Close follows every run except
 * removal. No state is kept between calls; the only static field is the tracer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public class ConfigurationWriterBL : IConfigurationWriterBL
    {
        private static readonly Tracer Tracer = ConfigurationReplicationPowerShellTracer.Tracer;

        /// <summary>
        /// Each package gets its own command and runner, so if a run throws, the later packages are
        /// not attempted.
        /// </summary>
        public void InstallFeatureClasses(string[] featurePackages)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: InstallFeatures");

            CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();

            foreach (string featurePackage in featurePackages)
            {
                IPowerShellCommand cmd = new InstallFeatureClasses(new string[] { featurePackage});
                commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
                ICommandRunner installFeatureRunner = commandRunnerFactory.Create(true);
                installFeatureRunner.RunCommand(cmd);

                DSRegistry.Close();
            }
        }

        /// <summary>
        /// All ids go to the cmdlet in one command; an empty array still runs the cmdlet once.
        /// </summary>
        public void RemoveFeatureInstances(Guid[] instances)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: RemoveFeatureInstances");

            RemoveFeatureInstances cmd = new RemoveFeatureInstances(instances);
            CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();
            commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
            ICommandRunner runner = commandRunnerFactory.Create();
            runner.RunCommand(cmd);
        }

        /// <summary>
        /// Wraps the single instance and its class in one-element lists and reuses the batch path.
        /// </summary>
        public void AddFeatureInstance(FeatureInstanceInfo instance, FeatureClassInfo featureClass)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstance");

            List<FeatureInstanceInfo> instancesToCreate = new List<FeatureInstanceInfo>();
            instancesToCreate.Add(instance);

            AddFeatureInstances(instancesToCreate, new List<FeatureClassInfo> { featureClass });
        }

        /// <summary>
        /// Instances are handled in list order, and each is fully created and given its data before
        /// the next one begins.
        /// </summary>
        public void AddFeatureInstances(List<FeatureInstanceInfo> instancesToCreate, List<FeatureClassInfo> featureClasses)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances");

            foreach(FeatureInstanceInfo instanceToCreate in instancesToCreate)
            {
                // Find returns null when no class matches the instance's ClassType, and reading
                // cmdInfo.Name then throws NullReferenceException. So featureClasses must hold the
                // class of every instance.
                FeatureClassInfo cmdInfo = featureClasses.Find(f => f.Type == instanceToCreate.ClassType);
                // The cmdlet name and snapin come from the "Cmdlet" and "Snapin" entries of the
                // instance's ReadOnlyData, and Name comes from the matched class. Parameters and
                // ReadOnlyData are wrapped in ReadOnlyDictionary.
                AddFeatureInstanceCmdData createData = new AddFeatureInstanceCmdData
                {
                    CmdletName = instanceToCreate.ReadOnlyData["Cmdlet"],
                    DefinedInstanceId = instanceToCreate.Id,
                    Parameters = new ReadOnlyDictionary<string, string>(instanceToCreate.ParameterData),
                    Data = instanceToCreate.Data,
                    ReadOnlyData = new ReadOnlyDictionary<string, string>(instanceToCreate.ReadOnlyData),
                    Name = cmdInfo.Name,
                    Snapin = instanceToCreate.ReadOnlyData["Snapin"],
                };

                List<AddFeatureInstanceCmdData> createInstanceData = new List<AddFeatureInstanceCmdData> { createData };
                IPowerShellCommand cmd = new AddFeatureInstances(createInstanceData);

                CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();
                commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
                ICommandRunner runner = commandRunnerFactory.Create();
                runner.RunCommand(cmd);

                DSRegistry.Close();

                // Create additional cmd here
                SetFeatureInstancePropertiesCmdData instanceData = GetPropertiesCmdData(instanceToCreate);

                // The set step addresses the instance by the Id passed above as DefinedInstanceId,
                // so it must run after the add command.
                List<SetFeatureInstancePropertiesCmdData> setInstanceData = new List<SetFeatureInstancePropertiesCmdData> { instanceData };
                IPowerShellCommand setCmd = new SetInstancesProperties(setInstanceData);

                CommandRunnerFactory setInstanceRunnerFactory = new CommandRunnerFactory();
                setInstanceRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
                ICommandRunner setInstanceRunner = setInstanceRunnerFactory.Create();
                setInstanceRunner.RunCommand(setCmd);

                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Unlike AddFeatureInstances, all updates share one runner and go in a single
        /// Set-DSFeatureInstanceProperties call. Only each instance's Id and Data are sent.
        /// </summary>
        public void UpdateFeatureInstancesData(List<FeatureInstanceInfo> instancesToUpdate)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: UpdateFeatureInstancesData");

            CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();
            commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
            ICommandRunner runner = commandRunnerFactory.Create();

            // An empty input list still produces one command, carrying an empty list.
            List<SetFeatureInstancePropertiesCmdData> instancesData = (from fsi in instancesToUpdate
                                                                       select GetPropertiesCmdData(fsi)).ToList();

            SetInstancesProperties cmd = new SetInstancesProperties(instancesData);

            runner.RunCommand(cmd);

            DSRegistry.Close();
        }

        /// <summary>
        /// The add and update paths both use this, so they send the same id and data shape. Data is
        /// assigned by reference and is not copied.
        /// </summary>
        private static SetFeatureInstancePropertiesCmdData GetPropertiesCmdData(FeatureInstanceInfo instanceToUpdate)
        {
            return new SetFeatureInstancePropertiesCmdData
            {
                InstanceId = instanceToUpdate.Id,
                Data = instanceToUpdate.Data,
            };
        }
    }
}

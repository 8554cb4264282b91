using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Xsl;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System.Xml.XPath;
using Obrotro.DeliveryServices.Xml.Modifier;
using System.Xml;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration
{
	/// <summary>
	/// This step can transform a configuration file using XSLT (or perhaps one day other transformers) to transform
	/// an existing configuration to be in line with the requirements of a new version of a component.
	/// </summary>
	public class TransformConfigurationStep : DeploymentStep
	{
		#region Members
		private string backupVersionNumber;
		/// <summary>
		/// The version of the component prior to upgrade
		/// </summary>
		readonly Version transformFromVersion;

		/// <summary>
		/// The feature that is being installed (upgraded).
		/// </summary>
		readonly IFeatureInstance instanceToTransform;
		#endregion


		/// <summary>
		/// Constructor. Applies all transformation commands from the given installables folder (after the from version is reached). Uses the installablesFolder folder's
		/// 'From' attribute to know which version this installables folder represents.
		/// </summary>
		/// <param name="featureInstance">Feature being upgraded.</param>
		/// <param name="fromVersion">The version of the specified instance prior to upgrade.</param>
		public TransformConfigurationStep(IFeatureInstance featureInstance, Version fromVersion)
		{
			Trace.WriteLine(string.Format("TransformConfigurationStep:Transforming '{0}' configuration from version {1}.", featureInstance.Id, fromVersion));

			if (featureInstance == null) throw new ArgumentNullException("featureInstance");
			if (fromVersion == null) throw new ArgumentNullException("fromVersion");

			instanceToTransform = featureInstance;
			transformFromVersion = fromVersion;

			//Before we trnasform we will restore the previous file location.
			backupVersionNumber = instanceToTransform.FeatureClass.Version.ToString();
		}

		/// <summary>
		/// No prerequisites to check.
		/// </summary>
		public override void CheckPrerequisites()
		{				
		}


		/// <summary>
		/// This executes the transformation and uses the full path to the config file.
		/// </summary>
		/// <param name="notUsed">Not used</param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			// Get a list of all the files that need processing
			string folder = GetRootInstance(instanceToTransform).Data["DeployFolder"];

			// Distinct gives each target file a single pass, even when several definitions name
			// it.
			List<string> files = instanceToTransform.FeatureClass.TransformationDefinitions.Select(feat => feat.TargetFile).Distinct().ToList();

			// Restore the backup files
			RestorePreviousConfigurationFile();

			// Now we process each file in turn
			foreach (string file in files)
			{
				Trace.WriteLine(string.Format("TransformConfigurationStep:Execute: Processing transforms to apply to file '{0}'", file));

				string fileToTransform = Path.Combine(folder, file);

				// Get the domain transformation files and perform those transforms in order
				var fileTransformations =	instanceToTransform.FeatureClass.TransformationDefinitions.Where(tran => tran.TargetFile == file)
																							.Where(ver => new Version(ver.ToVersion) > transformFromVersion)
																							.OrderBy(ver => new Version(ver.ToVersion))
																							.ToList();

				// Only definitions whose ToVersion is above the from version are applied, in
				// ascending order. From 1.0 with definitions for 1.0, 1.1 and 2.0, only 1.1 and
				// then 2.0 run. Each transform writes the file in place, so it reads the previous
				// result.
				foreach (var transform in fileTransformations)
				{					
					// Transform files are resolved relative to the feature class folder, not the
					// deploy folder.
					string transformationFile = Path.Combine(instanceToTransform.FeatureClass.DirectoryPath, transform.TransformFile);

					Trace.WriteLine(string.Format("TransformConfigurationStep:Execute: Executing transform file '{0}'", transformationFile));

					TransformFile(fileToTransform, transformationFile);
				}

			}
		}
		


		/// <summary>
		/// Transforms a file using the correct transformer.
		/// </summary>
		/// <param name="fileToTransform">The file to transform</param>
		/// <param name="transformationFile">The definition of the transformation to perform</param>
		/// <remarks>Can handle XSLT and DiffGram files</remarks>
		private static void TransformFile(string fileToTransform, string transformationFile)
		{
			// The transformer is chosen by substring match on the path. A file matching neither
			// ".xslt" nor ".merge" is passed over without an error.
			if (transformationFile.Contains(".xslt"))
			{
				XPathDocument document;
				// DTDs are ignored and no external resources are resolved while reading the
				// configuration.
				var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
				// The whole document is loaded and the reader closed before the writer opens the
				// same path. Writing to the file while it is still being read would fail.
				using (var reader = XmlReader.Create(fileToTransform, readerSettings))
				{
					document = new XPathDocument(reader, XmlSpace.Preserve);
				}
				var transformer = new XslCompiledTransform();
				

				transformer.Load(transformationFile);
				// The writer uses the stylesheet's own output settings, so encoding and
				// indentation come from the XSLT.
				using (var writer = XmlWriter.Create(fileToTransform, transformer.OutputSettings))
				{
					transformer.Transform(document, null, writer);
					writer.Close();
				}
			}
			else if (transformationFile.Contains(".merge"))
			{
				XmlModifier.Process(fileToTransform, transformationFile);
			}
		}


		/// <summary>
		/// Rolls back whatever was done before, nothing to do here :-)
		/// </summary>
		public override void RollBack()
		{
		}


		/// <summary>
		/// Gets an instances root (or not if a child) instance.
		/// </summary>
		/// <param name="featureInstance">Instance in question.</param>
		/// <returns>Root instance of given instance.</returns>
		private static IFeatureInstance GetRootInstance(IFeatureInstance featureInstance)
		{
			// This returns the instance named by RootInstance, looked up through the controller.
			return featureInstance.FrameworkController.GetInstance(featureInstance.RootInstance);
		}



		/// <summary>
		/// Move file from backup folder to original location.
		/// </summary>
		private void RestorePreviousConfigurationFile()
		{
			//Only root instance config should be restored, restoring variations will overwrite root instance config.
			if (instanceToTransform.ParentInstance != Guid.Empty) return;

			//Original Config location.
			var configLocation = GetRootInstance(instanceToTransform).Data["ConfigLocation"];
			// The restore runs only for a root instance. A child returns before this point so it
			// cannot overwrite the root's configuration.
			Trace.WriteLine(string.Format("TransformConfigurationStep:RestorePreviousConfigurationFile: '{0}'", configLocation));
			// Only the file name of ConfigLocation is used to find the backup copy. The backup
			// folder is keyed by the feature class version captured in the constructor.
			var configFileInfo = new FileInfo(configLocation);
			//Backup path.
			var path = instanceToTransform.GetInstanceBackupPath(backupVersionNumber);

			//Path to backup file.
			var backupConfigPath = Path.Combine(path, configFileInfo.Name);
			//Restore backup to original location.
			File.Copy(backupConfigPath, configLocation, true);
		}
	}
}

using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Xml;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
	/// <summary>
	/// This cmdlet updates the appdomain setup for generatePublisherEvidence feature instanceh
	/// </summary>
	[Cmdlet(VerbsCommon.Set, AssemblyVerificationNoun, SupportsShouldProcess = true)]
	public class SetDSAssemblyVerification : DSCmdletBase
	{
		/// <summary>
		/// Private constant referenced by the Cmdlet attribute on this class.
		/// </summary>
		private const string AssemblyVerificationNoun = "DSAssemblyVerification";

		/// <summary>
		/// Enable (true) or disable (false)
		/// </summary>
		[Parameter(Position=1, Mandatory=true)]
		public bool Enabled { get; set; }

		protected override void ProcessRecord()
		{

			using (var tracer = CreateCmdletTracer())
				try
				{
					var fc = DSRegistry.GetRegistry().FrameworkController;

					// Framework is a ConfigurableFeatureInstance
					foreach (var fi in fc.FeatureInstances.OfType<IConfigurableFeatureInstance>())
					{
						
						Trace.WriteLine(String.Format("Attempting to update Feature Instance: {0}", fi));
						if (ShouldProcess(fi.ConfigLocation, "Set generatePublisherEvidence enabled"))
							UpdateEnabledFlag(fi.ConfigLocation);
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
				}
		}

		/// <summary>
		/// Can't use System.Configuration.ConfigurationManager to load/save as it was installed for a specific app in the build dir
		/// This method finds the configuration element, creating it if needed, and sets its enabled attribute to the Enabled value.
		/// If the configuration file or the configuration element cannot be found, the configuration is left unchanged
		/// </summary>
		/// <param name="configPath"></param>
		private void UpdateEnabledFlag(string configPath)
		{
			if (!File.Exists(configPath))
			{
				Trace.WriteLine(String.Format("File: {0} was not found, not updating configuration", configPath));
				return;
			}

			// Written lowercase to match the XML attribute convention used in .config files.
			var value = Enabled ? "true" : "false";
			Trace.WriteLine(String.Format("Setting generatePublisherEvidence enabled = {0} in: {1}", value, configPath));

			var privateAssemblyXDoc = new ConfigXmlDocument();
			// A null resolver stops external entities and DTDs from being fetched during Load.
			privateAssemblyXDoc.XmlResolver = null;
			privateAssemblyXDoc.Load(configPath);

			// A document with no child nodes is left untouched and is not saved.
			if (!privateAssemblyXDoc.HasChildNodes)
			{
				Trace.WriteLine("\\tEmpty document.. do nothing");
				return; // no point lets bail
			}

			var genPubEvidence = privateAssemblyXDoc.SelectSingleNode(@"/configuration/runtime/generatePublisherEvidence") as XmlElement;

			// Create it if it does not exist
			if (genPubEvidence == null)
			{
				// Without a configuration root the file is left unchanged; only runtime and
				// generatePublisherEvidence are ever created.
				var config = privateAssemblyXDoc.SelectSingleNode("/configuration");
				if (config == null)
				{
					Trace.WriteLine("\\tNo configuration element found...do nothing");
					return;
				}

				var runtime = privateAssemblyXDoc.SelectSingleNode("/configuration/runtime");
				if (runtime == null)
				{
					// A newly created runtime element goes at the end of configuration, so
					// existing runtime settings keep their position.
					runtime = privateAssemblyXDoc.CreateElement("runtime");
					config.AppendChild(runtime);
				}
				genPubEvidence = privateAssemblyXDoc.CreateElement("generatePublisherEvidence");
				runtime.AppendChild(genPubEvidence);
			}

			genPubEvidence.SetAttribute("enabled", value);

			// The file is rewritten in place, including when the attribute already held the
			// requested value.
			privateAssemblyXDoc.Save(configPath);
			Trace.WriteLine("\\tenabled attribute set and file saved.");
		}
	}

	/// <summary>
	/// This cmdlet sets a replicated folder in the framework controller and saves the configuration of the framework controller
	/// </summary>
	[Cmdlet(VerbsCommon.Set, ReplicatedFolderNoun, SupportsShouldProcess = false)]
	public class SetDSReplicatedFolder : DSReplicatedFolderBase
	{
		/// <summary>
		/// Null and empty are allowed explicitly so a caller can clear the folder setting; the
		/// meaning is left to SetReplicatedFolder.
		/// </summary>
		[AllowEmptyString]
		[AllowNull]
		[Parameter(Position = 1, Mandatory = true)]
		public string Value { get; set; }

		protected override void ProcessRecord()
		{
			using (var tracer = CreateCmdletTracer())
				try
				{
					IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;

					fc.SetReplicatedFolder(Value);
					// Save runs only if SetReplicatedFolder succeeded, so a failed set leaves the
					// stored configuration as it was.
					fc.Save();
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}
	}
}

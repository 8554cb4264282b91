/*
 * Web feature instance that adds install steps for the resources service and removes its database
 * on retract. Deploy keeps the deployer's default steps. It then appends steps that write a Guid
 * id and a random HMAC key into the located configuration file, create a local read group, and add
 * the app pool account to that group. Database details are stored in the instance's Data under
 * four keys. RecordDatabaseData writes them and GetRecordedDatabaseData reads them back, so
 * retract can queue a DeleteDatabaseStep. During upgrade, a connection string and provider name
 * from the saved configuration are copied into Data and flagged with NeedsUpdate.
 */
using Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
	public class DazzleResourcesFeatureInstance : WebFeatureInstance
	{
		/// <summary>
		/// Local group that is created at deploy and that the app pool account joins.
		/// </summary>
		private const string ReadGroup = "ObrotroCWServiceReadUsers";

		/// <summary>
		/// These four Data keys together make up the recorded database details, and
		/// IsDatabaseDataRecorded needs all four to be non-empty.
		/// </summary>
		private const string DatabaseNameKey = "DatabaseName";

		private const string ServerNameKey = "ServerName";

		private const string FolderNameKey = "FolderName";

		private const string ConnectionStringKey = "ConnectionString";

		public DazzleResourcesFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies) : base(id, classType, parent, data, isDeployed, additionalDependencies)
		{
		}

		/// <summary>
		/// A null deployer adds nothing. A missing configuration file throws, because both
		/// attribute steps edit that file.
		/// </summary>
		protected override void AddDeploymentSteps(WebFeatureDeployer deployer)
		{
			if (deployer != null)
			{
				string configFilePath = base.FindConfigurationFile();
				if (configFilePath == null)
				{
					throw new Exception(string.Format("Cannot find configuration file for store", new object[0]));
				}
				// Default steps come first and are kept. A null default list becomes an empty
				// list, so the Add calls below always have a target.
				deployer.Steps = (deployer.GetDefaultDeploymentSteps() ?? new List<DeploymentStep>());
				deployer.Steps.Add(new SetConfigurationAttributeToGuidStep(configFilePath, "//configuration/obrotro.deliveryservices/resourcesService", "id"));
				Trace.WriteLine(string.Format("Adding step to create Local Group: {0} [{1}]", "ObrotroCWServiceReadUsers", Properties.Resources.CWReadGroupDescription));
				deployer.Steps.Add(new CreateLocalGroupStep("ObrotroCWServiceReadUsers", Properties.Resources.CWReadGroupDescription));
				// This comes after the group step so the group exists before the account is added.
				// If no account is found, no membership step is added.
				string appPoolAccount = this.GetAppPoolAccount(deployer);
				if (!string.IsNullOrEmpty(appPoolAccount))
				{
					Trace.WriteLine(string.Format("Adding step to add user {0} Local Group: {1}", appPoolAccount, "ObrotroCWServiceReadUsers"));
					deployer.Steps.Add(new AddBuiltinUsertoLocalGroupStep(appPoolAccount, "ObrotroCWServiceReadUsers"));
				}
				deployer.Steps.Add(new SetConfigurationAttributeToSecureRandomValueStep(configFilePath, "//configuration/obrotro.deliveryservices/cryptography/hmac/add[@name='logoffTicket']", "key"));
			}
		}

		/// <summary>
		/// Retract replaces any existing steps. The database delete, added only when all four
		/// details were recorded, runs before the default retract steps.
		/// </summary>
		protected override void AddRetractSteps(WebFeatureDeployer deployer)
		{
			if (deployer != null)
			{
				deployer.Steps = new List<DeploymentStep>();
				DatabaseData recordedDatabaseData = GetRecordedDatabaseData();
				if (recordedDatabaseData != null)
				{
				deployer.Steps.Add(new DeleteDatabaseStep(recordedDatabaseData));
			}
				foreach (DeploymentStep defaultRetractStep in deployer.GetDefaultRetractSteps())
				{
				deployer.Steps.Add(defaultRetractStep);
			}
			}
		}

		/// <summary>
		/// Returns null when the deployer has no IIS manager or web application, or when the pool
		/// cannot be found.
		/// </summary>
		protected string GetAppPoolAccount(WebFeatureDeployer deployer)
		{
			Obrotro.DeliveryServices.Web.IISInterfaces.IIISManager iisManager = deployer.IisManager;
			Obrotro.DeliveryServices.Web.IISInterfaces.IWebApplication webApplication = deployer.WebApplication;
			if (iisManager == null || webApplication == null)
			{
				return null;
			}
			Obrotro.DeliveryServices.Web.IISInterfaces.IAppPool appPool = iisManager.FindAppPool(webApplication.AppPool);
			if (appPool == null)
			{
				return null;
			}
			// Major version 5 or lower, or a pool set to another account, uses the pool's configured
			// account; later versions use the virtual account, e.g. pool "Store" gives
			// "IIS APPPOOL\Store".
			if (Environment.OSVersion.Version.Major <= 5 || !appPool.IsAppPoolIdentity())
			{
				return appPool.Account.Value;
			}
			return string.Format("IIS APPPOOL\\{0}", appPool.Name);
		}

		/// <summary>
		/// Copies the DazzleResources.DataSource connection string and provider name from the saved
		/// configuration into Data, skipping empty values. Any exception is traced and swallowed,
		/// so the base restore at the end always runs.
		/// </summary>
		public override void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
		{
			try
			{
				if (properties != null && properties.ContainsKey("Configuration"))
				{
					Dictionary<Guid, XmlDocument> dictionary = properties["Configuration"] as Dictionary<Guid, XmlDocument>;
					if (dictionary != null)
					{
						// The saved configuration is keyed by the root instance's Id, not by this
						// instance's Id.
						IFeatureInstance instance = base.FrameworkController.GetInstance(base.RootInstance);
						if (dictionary.ContainsKey(instance.Id))
						{
							XmlDocument xmlDocument = dictionary[instance.Id];
							XmlNode connectionStringNode = xmlDocument.SelectSingleNode("/configuration/connectionStrings/add[@name='DazzleResources.DataSource']/@connectionString");
							XmlNode providerNameNode = xmlDocument.SelectSingleNode("/configuration/connectionStrings/add[@name='DazzleResources.DataSource']/@providerName");
							if (connectionStringNode != null && !string.IsNullOrEmpty(connectionStringNode.InnerText))
							{
								base.Data["ConnectionString"] = connectionStringNode.InnerText;
							}
							if (providerNameNode != null && !string.IsNullOrEmpty(providerNameNode.InnerText))
							{
								base.Data["ProviderName"] = providerNameNode.InnerText;
							}
							// The keys may already exist from earlier recording, so this tests
							// Data rather than the nodes just read. NeedsUpdate is set only once,
							// and an existing value is left alone.
							if (base.Data.ContainsKey("ConnectionString") && base.Data.ContainsKey("ProviderName") && !base.Data.ContainsKey("NeedsUpdate"))
							{
								base.Data["NeedsUpdate"] = "true";
							}
							else
							{
								Trace.WriteLine("Dazzle Resources::PostDeployUpdateConfigurationRestore: at least one of connectionString and providerName were not found. 'NeedsUpdate' property not set.");
							}
							base.FrameworkController.Save();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Dazzle Resources::PostDeployUpdateConfigurationRestore:A non fatal error occured saving the database connection strings for upgrade. {0}", ex));
			}
			base.PostDeployUpdateConfigurationRestore(upgradingFrom, upgradingTo, properties);
		}

		/// <summary>
		/// Overwrites all four keys and saves at once. A null databaseData throws before anything
		/// is written.
		/// </summary>
		public void RecordDatabaseData(DatabaseData databaseData)
		{
			base.Data["DatabaseName"] = databaseData.DatabaseName;
			base.Data["ServerName"] = databaseData.ServerName;
			base.Data["FolderName"] = databaseData.FolderName;
			base.Data["ConnectionString"] = databaseData.ConnectionString;
			base.FrameworkController.Save();
		}

		/// <summary>
		/// After this runs, IsDatabaseDataRecorded is false and GetRecordedDatabaseData returns
		/// null.
		/// </summary>
		public void ClearRecordedDatabaseData()
		{
			base.Data.Remove("DatabaseName");
			base.Data.Remove("ServerName");
			base.Data.Remove("FolderName");
			base.Data.Remove("ConnectionString");
			base.FrameworkController.Save();
		}

		/// <summary>
		/// A partial record, where any of the four values is missing or empty, gives null instead
		/// of a DatabaseData.
		/// </summary>
		public DatabaseData GetRecordedDatabaseData()
		{
			if (this.IsDatabaseDataRecorded())
			{
				string serverName = this.GetDataValue("ServerName");
				string databaseName = this.GetDataValue("DatabaseName");
				string folderName = this.GetDataValue("FolderName");
				string connectionString = this.GetDataValue("ConnectionString");
				return new DatabaseData(serverName, databaseName, folderName, connectionString);
			}
			return null;
		}

		public bool IsDatabaseDataRecorded()
		{
			return !string.IsNullOrEmpty(this.GetDataValue("ServerName")) && !string.IsNullOrEmpty(this.GetDataValue("DatabaseName")) && !string.IsNullOrEmpty(this.GetDataValue("FolderName")) && !string.IsNullOrEmpty(this.GetDataValue("ConnectionString"));
		}

		/// <summary>
		/// Callers get null for a missing key instead of an indexer lookup on an absent key.
		/// </summary>
		private string GetDataValue(string key)
		{
			if (!base.Data.ContainsKey(key))
			{
				return null;
			}
			return base.Data[key];
		}
	}
}

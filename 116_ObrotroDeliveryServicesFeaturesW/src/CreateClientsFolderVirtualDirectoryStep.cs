using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
		/// <summary>
		/// step to create a sub-folder to which client features can be deployed
		/// </summary>
		public class CreateClientsFolderVirtualDirectoryStep : DeploymentStep
		{
			/// <summary>
			/// a field that stores the IIS manager
			/// </summary>
			protected IIISManager IISManager { get; set; }

			/// <summary>
			/// a field that stores the site Id
			/// </summary>
			protected long SiteId { get; set; }

			/// <summary>
			/// a field that stores the virtual path
			/// </summary>
			protected string VirtualPath { get; set; }

			/// <summary>
			/// a field that stores the path to the clients folder
			/// </summary>
			protected string ClientsFolderOnDisk { get; set; }

			/// <summary>
			/// Initializes a new instance of the Obrotro.DeliveryServices.Features.WebReceiver.Installer.CreateClientsFolderVirtualDirectory class
			/// </summary>
			/// <param name="siteId">site Id</param>
			/// <param name="virtualPath">virtual path</param>
			/// <param name="iisManager">iis manager</param>
			public CreateClientsFolderVirtualDirectoryStep(long siteId, string virtualPath, IIISManager iisManager)
			{
				if(iisManager == null)
				{
					throw new ArgumentNullException("iisManager");
				}

				if (!virtualPath.IsWellFormedVirtualPath())
				{
					throw new MalformedVirtualPathException("virtualPath");
				}

				SiteId = siteId;
				VirtualPath = virtualPath;
				IISManager = iisManager;

				// The clients folder is resolved once here from the registry, so a missing key or
				// InstallDir value leaves it null and later steps fail on that null path.
				ClientsFolderOnDisk = GetClientFolder();
			}

			/// <summary>
			/// Executes the Obrotro.DeliveryServices.Features.WebReceiver.Installer.CreateClientsFolderVirtualDirectory step
			/// </summary>
			/// <param name="propertyBag">the property bag for communicating with previous steps</param>
			public override void Execute(IDictionary<string,object> propertyBag)
			{
				try
				{
					Trace.WriteLine("CreateClientsFolderVirtualDirectoryStep::Execute starts");
					// Permission is granted before the virtual directory exists so the app pool
					// account can read the folder as soon as IIS starts serving it.
					AddAppPoolReadPermissionToClientsFolder();
					CreateClientsVirtualDirectory();
					Trace.WriteLine("CreateClientsFolderVirtualDirectoryStep::Execute ends");
				}
				catch(Exception e)
				{
					Trace.WriteLine("Exception in CreateClientsFolderVirtualDirectoryStep::Execute: " + e);
					// Rethrown after tracing so the deployer still sees the failure and can roll
					// back earlier steps.
					throw;
				}
			}

			/// <summary>
			/// Rolls back the deployment
			/// </summary>
			public override void RollBack()
			{
				Trace.WriteLine("Rolling back (destroying) client virtual directory /clients in site " + SiteId);
				// A missing application means there is nothing to undo, so rollback does not throw
				// in that case.
				IWebApplication application = IISManager.FindApplication(SiteId, VirtualPath);
				if (application != null)
				{
					IISManager.DestroyVirtualDirectory(application, "/clients");
				}
			}

			/// <summary>
			/// adds the read access permission to the clients folder for the app pool account
			/// </summary>
			private void AddAppPoolReadPermissionToClientsFolder()
			{
				Trace.WriteLine("AddAppPoolReadPermissionToClientsFolder Starts");
				// The application must already exist here; a null result would fail on the AppPool
				// access below, which is why setup steps run earlier.
				IWebApplication application = IISManager.FindApplication(SiteId, VirtualPath);
				string appPoolName = application.AppPool;
				IAppPool appPool = IISManager.FindAppPool(appPoolName);
		
				string clientsFolderOnDisk = ClientsFolderOnDisk;
				SetReadPermissionOnFolder(clientsFolderOnDisk, appPool.Account);
				Trace.WriteLine("AddAppPoolReadPermissionToClientsFolder Ends");
			}

			/// <summary>
			/// this function creates the clients virtual directory
			/// </summary>
			private void CreateClientsVirtualDirectory()
			{
				Trace.WriteLine("CreateClientsVirtualDirectory Starts");
				IWebApplication application = IISManager.FindApplication(SiteId, VirtualPath);

				string clientsFolderOnDisk = ClientsFolderOnDisk;

				IISManager.CreateVirtualDirectory(application, "/clients", clientsFolderOnDisk);
				Trace.WriteLine("CreateClientsVirtualDirectory Ends");
			}

			/// <summary>
			/// set reasd access permission for physical path
			/// </summary>
			/// <param name="physicalPath">path of the folder</param>
			/// <param name="account">the user account</param>
			private static void SetReadPermissionOnFolder(string physicalPath, NTAccount account)
			{
				// The rule applies to the folder itself and to files and subfolders under it;
				// read and execute access is granted.
				FileSystemAccessRule rule = new FileSystemAccessRule(account, FileSystemRights.ReadAndExecute, 
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, 
					AccessControlType.Allow);
				DirectorySecurity ds = Directory.GetAccessControl(physicalPath);
				ds.AddAccessRule(rule);
				// The updated ACL is written back in full, so the new rule is added to the
				// existing ones rather than replacing them.
				Directory.SetAccessControl(physicalPath, ds);
			}

			/// <summary>
			/// this function returns the folders where the clients are stored
			/// </summary>
			/// <returns>a string containing the Client path</returns>
			private static string GetClientFolder()
			{
				const string regPathPrefix = "Software\\Obrotro\\DeliveryServices";

				using(RegistryKey reg = Registry.LocalMachine.OpenSubKey(regPathPrefix))
				{
					if(reg == null)
					{
						return null;
					}

					if(reg.GetValue("InstallDir") is string installDir)
					{
						// Trimming both slash kinds from each end keeps the joined path from
						// doubling separators, e.g. "C:\Program Files\X\" becomes "C:\Program
						// Files\X\Receiver Clients".
						installDir = installDir.Trim('\\').Trim('/');
						
						return string.Format("{0}\\Receiver Clients", installDir);
					}
					
					return null;
				}
			}
		}
}

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
	/// <summary>
	/// Represents a virtual folder create step.
	/// </summary>
	public class CreateVirtualFolderStep : DeploymentStep
	{
        #region Properties
		protected IIISManager IISManager
		{
			get;
			set;
		}
		protected long SiteId
		{
			get;
			set;
		}
		protected string VirtualPath
		{
			get;
			set;
		}
		protected string VirtualFolderPath
		{
			get;
			set;
		}
		protected string PhysicalPath
		{
			get;
			set;
		}
		#endregion
		#region Constructor

		public CreateVirtualFolderStep(long siteId, 
			string virtualPath, 
			IIISManager iisManager,
			string virtualFolderPath,
			string physicalPath)
		{
			if (!virtualPath.IsWellFormedVirtualPath())
			{
				throw new System.ArgumentOutOfRangeException("virtualPath");
			}
			if (iisManager == null)
			{
				throw new System.ArgumentNullException("iisManager");
			}
			if (!virtualFolderPath.IsWellFormedVirtualPath())
			{
				throw new System.ArgumentOutOfRangeException("virtualFolderPath");
			}
			if (string.IsNullOrEmpty(physicalPath))
			{
				throw new System.ArgumentOutOfRangeException("physicalPath");
			}

			SiteId = siteId;
			VirtualPath = virtualPath;
			IISManager = iisManager;
			VirtualFolderPath = virtualFolderPath;
			PhysicalPath = physicalPath;
		}
		#endregion
		#region Overrides

		/// <summary>
		/// Checks to make sure this deployment step will succeed.
		/// </summary>
		/// <exception cref="Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions.WebApplicationNotFoundException">Thrown if there is no IIS web application in a web site.</exception>
		/// <exception cref="Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions.WebSiteNotFoundException">Thrown if there is no web site with an appropriate site id.</exception>
		/// <exception cref="System.IO.DirectoryNotFoundException">Thrown when the physical path does not exist.</exception>
		/// <exception cref="Obrotro.DeliveryServices.Framework.Install.Exceptions.DirectoryAlreadyExistsException">Thrown if a virtual folder with an id already exists within a web application.</exception>
		public override void CheckPrerequisites()
		{
			base.CheckPrerequisites();

			// The application is checked before the site, so a missing site shows up as
			// WebApplicationNotFoundException.
			IWebApplication webApplication = IISManager.FindApplication(SiteId, VirtualPath);
			if (webApplication == null)
			{
                Trace.WriteLine("There is no a web app at "+SiteId+" "+VirtualPath);
				throw new WebApplicationNotFoundException
				{
					SiteId = SiteId,
					VirtualPath = VirtualPath
				};
			}

            IWebSite webSite = IISManager.FindSite(SiteId);
            if (webSite == null)
            {
                Trace.WriteLine("There is no web site at site id: " + SiteId);
                throw new WebSiteNotFoundException
                {
                    SiteId = SiteId
                };
            }

			// Checks the physical folder when the step is validated, not when it runs, so deleting
			// it afterwards is not caught here.
			if (!Directory.Exists(PhysicalPath))
			{
                Trace.WriteLine("The physical path does not exist : "+PhysicalPath);
				throw new DirectoryNotFoundException(PhysicalPath);
			}

			// Plain ordinal, case-sensitive comparison, so "/Docs" and "/docs" are treated as
			// different folders.
			if (webApplication.VirtualDirectories.Any(vd => vd.VirtualPath.Equals(VirtualFolderPath)))
			{
				throw new DirectoryAlreadyExistsException(VirtualFolderPath);
			}
		}

		#endregion
		#region Methods to Install

		/// <summary>
		/// Creates a web applications virtual directory.
		/// </summary>
		/// <param name="propertyBag">A list of properties storing data for deployment steps.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("SetupWebApplicationStep:Install starts");

            // Not null-checked here; this relies on CheckPrerequisites having run first.
            IWebApplication application = IISManager.FindApplication(SiteId, VirtualPath);

            IISManager.CreateVirtualDirectory(application, VirtualFolderPath, PhysicalPath);
        }
		#endregion
	}
}

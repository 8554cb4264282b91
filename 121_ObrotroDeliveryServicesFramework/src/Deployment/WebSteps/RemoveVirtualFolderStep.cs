/*
 * Deployment step that removes a named virtual directory from an IIS web application, found by
 * site id and the application's virtual path. The constructor validates its inputs, and Execute
 * looks the application up again at run time before asking the IIS manager to destroy the
 * directory.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
	/// <summary>
	/// Represents a virtual folder removal step.
	/// </summary>
	public class RemoveVirtualFolderStep : DeploymentStep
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
		#endregion
		#region Constructor

		/// <summary>
		/// Both paths must pass IsWellFormedVirtualPath and the manager must be non-null, but
		/// siteId is stored without any check.
		/// </summary>
		public RemoveVirtualFolderStep(long siteId, 
			string virtualPath, 
			IIISManager iisManager,
			string virtualFolderPath)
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

			SiteId = siteId;
			VirtualPath = virtualPath;
			IISManager = iisManager;
			VirtualFolderPath = virtualFolderPath;
		}
		#endregion

		#region Methods to Install

		/// <summary>
		/// Destroys a web application's virtual folder.
		/// </summary>
		/// <param name="propertyBag">A list of properties storing data for deployment steps.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RemoveVirtualFolderStep:Execute starts");

            IWebApplication application = IISManager.FindApplication(SiteId, VirtualPath);
            // A missing application is logged and treated as nothing to remove, so the step
            // returns without error instead of throwing.
            if (application == null)
            {
                Trace.WriteLine(string.Format("No web app found at SiteId: {0}, VirtualPath: {1}",
                    SiteId,
                    VirtualPath));
                return;
            }

            // The removal itself is left to the IIS manager, and this step does not check that the
            // folder exists first.
            IISManager.DestroyVirtualDirectory(application,
                VirtualFolderPath);
        }
		#endregion
	}
}

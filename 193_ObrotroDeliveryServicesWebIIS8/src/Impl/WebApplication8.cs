using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Web.IIS8.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Microsoft.Web.Administration;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    /// <summary>
    /// Configures IIS authentication and default documents for one application. Every setting is
    /// addressed by a configuration path built from the site name, the application's virtual path
    /// and a sub path.
    /// </summary>
    public class WebApplication8 : WebApplicationBase
    {
        /// <summary>
        /// Sets the auth flags for a folder. 
        /// </summary>
        /// <param name="path">The path of the folder within the context of the application.</param>
        /// <param name="flags">The flags to apply.</param>
        /// <exception cref="System.Runtime.InteropServices.COMException" />
        /// <exception cref="System.Exception" >This exception is thrown by the underlying framework and should be caught and dealt with appropriately.</exception>
        public override void SetFolderAuthFlags(string path, AuthFlags flags)
        {
            string webSitepath = GetFullPath(path);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFolderAuthFlags] Virtual path: '{0}' Full path: '{1}' Flags: '{2}'", this.VirtualPath, webSitepath, flags);
            SetAuthFlags(webSitepath, flags);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFolderAuthFlags] Completed");
        }

        /// <summary>
        /// Sets the auth flags for a file. 
        /// </summary>
        /// <param name="path">The path of the file within the context of the application.</param>
        /// <param name="flags">The flags to apply.</param>
        /// <exception cref="System.Runtime.InteropServices.COMException" />
        /// <exception cref="System.Exception" >This exception is thrown by the underlying framework and should be caught and dealt with appropriately.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If the provided path ends with '/'.</exception>
        public override void SetFileAuthFlags(string path, AuthFlags flags)
        {
            // A trailing '/' leaves nothing after the last slash. The file name would be empty,
            // so the path would name a folder rather than a file.
            if (path.EndsWith("/"))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.SetFileAuthFlags] Path: {0} should not end with '/'", path);
                throw new ArgumentOutOfRangeException("path", string.Format(Resources.ExMsgInvalidFilepath, path));
            }

            // Takes the text after the last '/', for example "a.aspx" from "/docs/a.aspx". With no
            // '/', LastIndexOf gives -1, so the whole path is taken as the file name.
            int lastSlash = path.LastIndexOf("/", StringComparison.Ordinal);
            string fileName = path.Substring(lastSlash + 1);
            // The text before the last '/' is the folder part ("/" when the file is at the
            // application root), which is turned into a location path.
            // The file name is then added back after a '/'.
            string folderPath = lastSlash > 0 ? path.Substring(0, lastSlash) : path.Substring(0, lastSlash + 1);
            string webSitepath = string.Format(@"{0}{1}/{2}", this.WebSite.Name, GetLocationPathForAttributesSetting(folderPath), fileName);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFileAuthFlags] Virtual path: '{0}' Full path: '{1}' Flags: '{2}'", this.VirtualPath, webSitepath, flags);
            SetAuthFlags(webSitepath, flags);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetFileAuthFlags] Completed");
        }

        /// <summary>
        /// Sets the auth flags for a virtual folder. 
        /// </summary>
        /// <param name="path">The path of the file within the context of the application.</param>
        /// <param name="flags">The flags to apply.</param>
        /// <exception cref="System.Runtime.InteropServices.COMException" />
        /// <exception cref="System.Exception" >This exception is thrown by the underlying framework and should be caught and dealt with appropriately.</exception>
        public override void SetVirtualFolderAuthFlags(string path, AuthFlags flags)
        {
            string webSitepath = GetFullPath(path);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetVirtualFolderAuthFlags] Virtual path: '{0}' Full path: '{1}' Flags: '{2}'", this.VirtualPath, webSitepath, flags);
            SetAuthFlags(webSitepath, flags);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetVirtualFolderAuthFlags] Completed");
        }

        /// <summary>
        /// Sets the default documents for a path. 
        /// </summary>
        /// <param name="path">The path to set the application to be default documents for.</param>
        /// <param name="defaultDocuments">The documents to set as defaults.</param>
        /// <exception cref="System.Runtime.InteropServices.COMException" />
        /// <exception cref="System.Exception" >This exception is thrown by the underlying framework and should be caught and dealt with appropriately.</exception>
        public override void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments)
        {
            // Default documents use the same location path as folders, so "/" refers to the
            // application itself.
            string fullpath = GetFullPath(path);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetDefaultDocuments] Virtual path: '{0}' Full path: '{1}'", this.VirtualPath, fullpath);
            SetDefaultDocumentsForPath(fullpath, defaultDocuments);
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.SetDefaultDocuments] Completed");
        }

        /// <summary>
        /// Validates the application.
        /// </summary>
        /// <param name="application">The application to validate.</param>
        /// <exception cref="System.ArgumentNullException">If web application is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If web application virtual path is null or empty.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If web application website is null or empty.</exception>
        /// <exception cref="System.InvalidOperationException">If the virtual path name is '/'.</exception>
        public static void Validate(IWebApplication application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application must be specified.");
                throw new ArgumentNullException("application");
            }

            // Checked after the null test and before the '/' comparison, so that
            // VirtualPath.Equals below never runs on a null value.
            if (string.IsNullOrEmpty(application.VirtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application Virtual Path must be specified.");
                throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgImproperApplication, "Virtual path"));
            }

            // An application with no web site cannot form the site-name prefix that every
            // configuration path needs.
            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application Web Site must be specified.");
                throw new ArgumentOutOfRangeException("application", string.Format(Resources.ExMsgImproperApplication, "Website"));
            }

            // The site root is refused, so no operation through this object targets the whole
            // site. This check raises a different exception type from the missing-value checks
            // above.
            if (application.VirtualPath.Equals("/"))
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.Validate] Web Application virtual path cannot be '/'.");
                throw new InvalidOperationException(Resources.ExMsgSiteRootAppDeletion);
            }
        }

        #region [ helper methods ]
        private string GetFullPath(string path)
        {
                // The site name is put straight in front of the location path, which starts with
                // '/'. For example, "Default Web Site" and "/app/docs" give "Default Web
                // Site/app/docs".
                string webSitepath = string.Format(@"{0}{1}", this.WebSite.Name, GetLocationPathForAttributesSetting(path));
                return webSitepath;
        } 

        /// <summary>
        /// Method to add a default document to a path.
        /// </summary>
        /// <param name="path">Web site path.</param>
        /// <param name="defaultDocuments">The documents to set as defaults.</param>
        private static void SetDefaultDocumentsForPath(string path, IEnumerable<string> defaultDocuments)
        {
            // Each call opens its own ServerManager and commits at once, so every change is saved
            // on its own and not batched with others. Disposing it releases the configuration
            // handles.
            using (var serverManager = new ServerManager())
            {
                serverManager.SetDefaultDocuments(path, defaultDocuments);
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Method to set authorization flags.
        /// </summary>
        /// <param name="path">Web site path.</param>
        /// <param name="flags">Authorization flags to set.</param>
        /// <exception cref="System.Runtime.InteropServices.COMException" >This exception is thrown by the underlying framework and should be caught and dealt with appropriately.</exception>
        private static void SetAuthFlags(string path, AuthFlags flags)
        {
            // Same pattern as for default documents: the change is committed at once, and any COM
            // failure from the commit reaches the caller.
            using (var serverManager = new ServerManager())
            {
                serverManager.SetAuthFlags(path, flags);
                serverManager.CommitChanges();
            }
        }
        /// <summary>
        /// Method to translate a path within the application to the IIS location path used for applying settings.
        /// If the path is '/', the application's virtual path is returned.
        /// Otherwise the path is appended to the application's virtual path.
        /// </summary>
        /// <param name="path">path is '/' if a virtual path is specified, or the sub path if a folder under the virtual path is specified.</param>
        /// <returns>IIS location path for applying authentication among its children.</returns>
        private string GetLocationPathForAttributesSetting(string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] Path: {0}.", path);

            // The site name is the first part of every configuration path, so a path cannot be
            // built without a web site.
            if (this.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] WebSite property has not been set on this object.");
                throw new Exception(string.Format(Resources.ExMsgImproperApplication, "Website"));
            }

            // Rejects the sub path before it is joined to the virtual path, so a badly formed path
            // never reaches the server configuration.
            if (!path.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] Path: {0} is not well formed.", path);
                throw new ArgumentOutOfRangeException("path", string.Format(Resources.ExMsgIllFormedVirtualPath, path));
            }

            // For example, with VirtualPath "/app": "/" gives "/app", "/docs" gives "/app/docs",
            // and "docs" gets a '/' added to give "/app/docs" too.
            string locationPathForAttributesSetting = path.Equals("/") ?
                this.VirtualPath : string.Format(path.StartsWith("/") ? "{0}{1}" : "{0}/{1}", this.VirtualPath, path);

            IisTracer.Tracer.WriteVerbose("[IIS8.WebApplication8.GetLocationPathForAttributesSetting] returns: {0}.", locationPathForAttributesSetting);
            return locationPathForAttributesSetting;
        }
        #endregion [ helper methods ]
    }
}

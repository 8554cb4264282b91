using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Microsoft.Web.Administration;
using Obrotro.DeliveryServices.Web.IIS7.Properties;

namespace Obrotro.DeliveryServices.Web.IIS7.Impl
{
    /// <summary>
    /// Class to implement a web application using IIS 7.
    /// </summary>
    public class WebApplication7 : WebApplicationBase
    {
        /// <summary>
        /// Sets the authentication flags for a folder located at the given path within this application.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="flags"></param>
        public override void SetFolderAuthFlags(string path, AuthFlags flags)
        {
            string fullPath = GetFullPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetFolderAuthFlags] Virtual path: '{0}' Full path: '{1}' Flags: '{2}'", VirtualPath, fullPath, flags);

            // The full path is resolved and validated before the trace line, so an invalid path
            // throws before anything is logged or written.
            SetAuthFlags(fullPath, flags);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetFolderAuthFlags] Completed");
        }

        /// <summary>
        /// Sets the authentication flags for a file located at the given path within this application.
        /// </summary>
        /// <param name="path">An absolute virtual file path.</param>
        /// <param name="flags"></param>
        public override void SetFileAuthFlags(string path, AuthFlags flags)
        {
            // A trailing slash would leave an empty file name and target the folder instead of a
            // file, so it is rejected before any path is built.
            if (path.EndsWith("/"))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.SetFileAuthFlags] Path: {0} should not end with '/'", path);
                throw new ArgumentOutOfRangeException("path",
                                                      String.Format(Resources.ExMsgInvalidFilepath,
                                                                             path));
            }

            // LastIndexOf returns -1 when there is no slash, so the whole path becomes the file
            // name.
            int lastSlash = path.LastIndexOf("/", StringComparison.Ordinal);
            string fileName = path.Substring(lastSlash + 1);
            // The folder part is the text before the last slash ("/" for a file at the application
            // root). For "/docs/a.aspx" on site "Default", the location becomes "Default" +
            // location of "/docs" + "/a.aspx".
            string folderPath = lastSlash > 0 ? path.Substring(0, lastSlash) : path.Substring(0, lastSlash + 1);
            string fullPath = String.Format("{0}{1}/{2}", WebSite.Name, GetLocationPathForAttributesSetting(folderPath), fileName);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetFileAuthFlags] Virtual path: '{0}' Full path: '{1}' Flags: '{2}'", VirtualPath, fullPath, flags);

            SetAuthFlags(fullPath, flags);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetFileAuthFlags] Completed");
        }

        /// <summary>
        /// Sets the authentication flags for a virtual folder located at the given path within this application.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="flags"></param>
        public override void SetVirtualFolderAuthFlags(string path, AuthFlags flags)
        {
            string fullPath = GetFullPath(path);
            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetVirtualFolderAuthFlags] Virtual path: '{0}' Full path: '{1}' Flags: '{2}'", VirtualPath, fullPath, flags);

            SetAuthFlags(fullPath, flags);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetVirtualFolderAuthFlags] Completed");
        }

        /// <summary>
        /// Sets the default documents for the given path in this application.
        /// The IIS documents collection will be in the same order as specified
        /// in the defaultDocuments parameter.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defaultDocuments"></param>
        public override void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments)
        {
            string fullPath = GetFullPath(path);
            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetDefaultDocuments] Virtual path: '{0}' Full path: '{1}'", VirtualPath, fullPath);

            SetDefaultDocumentsForPath(fullPath, defaultDocuments);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.SetDefaultDocuments] Completed");
        }

        /// <summary>
        /// Validates whether the given application can be used to create a IIS application instance.
        /// </summary>
        /// <param name="application"></param>
        public static void Validate(IWebApplication application)
        {
            // Each check is raised as soon as it fails, so only the first problem found is
            // reported.
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.Validate] Web Application must be specified.");
                throw new ArgumentNullException("application");
            }

            // Checked before the "/" comparison below, which would throw on a null VirtualPath.
            if (string.IsNullOrEmpty(application.VirtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.Validate] Web Application Virtual Path must be specified.");
                throw new ArgumentOutOfRangeException("application",
                                                      String.Format(Resources.ExMsgImproperApplication,
                                                                             "Virtual path"));
            }

            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.Validate] Web Application Web Site must be specified.");
                throw new ArgumentOutOfRangeException("application",
                                                      String.Format(Resources.ExMsgImproperApplication,
                                                                             "Website"));
            }

            // The site root application cannot be managed as a separate application, so "/" is
            // refused even though it is a non-empty virtual path.
            if (application.VirtualPath.Equals("/"))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.Validate] Web Application virtual path cannot be '/'.");
                throw new InvalidOperationException(Resources.ExMsgSiteRootAppDeletion);
            }
        }

        /// <summary>
        /// The site name is prefixed directly with no separator; the location part always starts
        /// with VirtualPath.
        /// </summary>
        private string GetFullPath(string path)
        {
            return String.Format("{0}{1}", WebSite.Name, GetLocationPathForAttributesSetting(path));
        }

        #region IIS7 specific code

        /// <summary>
        /// A new ServerManager is opened per call and changes are committed before it is disposed,
        /// so each call writes its own configuration change on its own.
        /// </summary>
        private static void SetDefaultDocumentsForPath(string path, IEnumerable<string> defaultDocuments)
        {
            using (var serverManager = new ServerManager())
            {
                serverManager.SetDefaultDocuments(path, defaultDocuments);
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Changes made through ServerManager are only written to configuration by CommitChanges;
        /// disposing without it discards them.
        /// </summary>
        private static void SetAuthFlags(string path, AuthFlags flags)
        {
            using (var serverManager = new ServerManager())
            {
                serverManager.SetAuthFlags(path, flags);
                serverManager.CommitChanges();
            }
        }

        private string GetLocationPathForAttributesSetting(string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.GetLocationPathForAttributesSetting] Path: {0}.", path);
          
            // The site name is needed to build every full path, so a missing site stops the call
            // before any configuration is touched.
            if (WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.GetLocationPathForAttributesSetting] WebSite property has not been set on this object.");
                throw new Exception(
                      String.Format(Resources.ExMsgImproperApplication, "Website"));
            }

            // Relative paths without a leading slash are accepted if well formed; the format below
            // adds the separator for them.
            if (!path.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS7.WebApplication7.GetLocationPathForAttributesSetting] Path: {0} is not well formed.", path);
                throw new ArgumentOutOfRangeException("path",
                                                      String.Format(Resources.ExMsgIllFormedVirtualPath,
                                                                             path));
            }

            // A path of exactly "/" maps to the application root itself, giving VirtualPath
            // unchanged; other paths are appended, adding a separator only when the path lacks a
            // leading slash. With VirtualPath "/app": "sub" gives "/app/sub", "/sub" gives
            // "/app/sub".
            string locationPath = path.Equals("/")
                                ? VirtualPath
                                : String.Format(path.StartsWith("/") ? "{0}{1}" : "{0}/{1}",
                                VirtualPath, path);

            IisTracer.Tracer.WriteVerbose("[IIS7.WebApplication7.GetLocationPathForAttributesSetting] returns: {0}.", locationPath);
            return locationPath;
        }

        #endregion
    }
}

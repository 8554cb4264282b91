/*
 * Defines a deployment step that applies per-folder and per-file IIS authentication settings taken
 * from a feature's template file tree. Execute finds the application, then walks the tree twice
 * through Walk: once to collect folders and once to collect files. Each entry is an
 * application-relative path paired with a raw long flag value. All folder settings are applied
 * before any file settings, and each value is converted by ToAuthFlags on its way to the
 * application.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Sets the IIS authentication of the folders and files that the feature's template files give
    /// authFlags to, on the IIS application at the virtual path (the template's top folder is the
    /// application's root, "/").
    /// </summary>
    public class SetIISAuthFlagsStep : DeploymentStep
    {
        /// <summary>
        /// A folder without authFlags holds -1 and a file 0; both leave IIS as it is.
        /// </summary>
        private const long FolderFlagsUnset = -1;
        private const long FileFlagsUnset = 0;

        public SetIISAuthFlagsStep(long siteId, string virtualPath, IIISManager iisManager, FeatureClass featureClass)
        {
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new System.ArgumentOutOfRangeException("virtualPath");
            }
            if (iisManager == null)
            {
                throw new System.ArgumentNullException("iisManager");
            }
            if (featureClass == null)
            {
                throw new System.ArgumentNullException("featureClass");
            }
            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            FeatureClass = featureClass;
        }

        protected long SiteId { get; set; }
        protected string VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected FeatureClass FeatureClass { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("SetIISAuthFlagsStep:Execute starts");
            // This check comes before any walking, so a missing application changes nothing.
            IWebApplication webApplication = IISManager.FindApplication(SiteId, VirtualPath);
            if (webApplication == null)
            {
                throw new WebApplicationNotFoundException { SiteId = SiteId, VirtualPath = VirtualPath };
            }

            // If a value fails conversion part way through, the settings applied before it stay in
            // place.
            foreach (KeyValuePair<string, long> folder in GetFolderAuthFlags(FeatureClass.TemplateFiles))
            {
                webApplication.SetFolderAuthFlags(folder.Key, ToAuthFlags(folder.Value));
            }
            foreach (KeyValuePair<string, long> file in GetFileAuthFlags(FeatureClass.TemplateFiles))
            {
                webApplication.SetFileAuthFlags(file.Key, ToAuthFlags(file.Value));
            }
            Trace.WriteLine("SetIISAuthFlagsStep:Execute ends");
        }

        /// <summary>
        /// The application relative paths of the template folders that carry authFlags, with them.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, long>> GetFolderAuthFlags(FolderDTO templateFiles)
        {
            var result = new List<KeyValuePair<string, long>>();
            // The template's top folder is walked as "/", and a null tree gives an empty list.
            Walk(templateFiles, "/", result, null);
            return result;
        }

        /// <summary>
        /// The application relative paths of the template files that carry authFlags, with them.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, long>> GetFileAuthFlags(FolderDTO templateFiles)
        {
            var result = new List<KeyValuePair<string, long>>();
            Walk(templateFiles, "/", null, result);
            return result;
        }

        /// <summary>
        /// Walks depth-first, handling each folder before its subfolders. Passing a null list
        /// switches off that kind of collection. Example: a root with flags 3, holding a file
        /// a.aspx with 5 and a subfolder bin with -1 that holds b.dll with 7, gives folders [("/",
        /// 3)] and files [("/a.aspx", 5), ("/bin/b.dll", 7)].
        /// </summary>
        private static void Walk(FolderDTO folder, string path, List<KeyValuePair<string, long>> folders, List<KeyValuePair<string, long>> files)
        {
            if (folder == null)
            {
                return;
            }
            if (folders != null && folder.AuthFlags != FolderFlagsUnset)
            {
                folders.Add(new KeyValuePair<string, long>(path, folder.AuthFlags));
            }
            // A path that already ends in a slash, such as the root "/", is used as it is, so
            // children of the root become "/x" rather than "//x". Other paths get a slash so that
            // child names join as "/bin/x".
            string prefix = path.EndsWith("/") ? path : path + "/";
            if (files != null && folder.Files != null)
            {
                foreach (FileDTO file in folder.Files)
                {
                    // A file whose flags are 0 is left out, so its IIS setting is not touched.
                    if (file.AuthFlags != FileFlagsUnset)
                    {
                        files.Add(new KeyValuePair<string, long>(prefix + file.Name, file.AuthFlags));
                    }
                }
            }
            if (folder.Folders != null)
            {
                foreach (FolderDTO subFolder in folder.Folders)
                {
                    Walk(subFolder, prefix + subFolder.Name, folders, files);
                }
            }
        }

        /// <summary>
        /// Any ArgumentOutOfRangeException from FromLong is rethrown as InvalidAuthFlagsException,
        /// which carries the raw long value that failed.
        /// </summary>
        private static AuthFlags ToAuthFlags(long flags)
        {
            try
            {
                return AuthFlagsExtensions.FromLong(flags);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                throw new InvalidAuthFlagsException(flags);
            }
        }
    }
}

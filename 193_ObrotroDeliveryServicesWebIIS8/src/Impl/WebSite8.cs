namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
    using System.Text;

    /// <summary>
    /// Class WebSite8
    /// </summary>
    public class WebSite8 : WebSiteBase
    {
        /// <summary>
        /// Gets or sets the physical path.
        /// </summary>
        /// <value>
        /// The physical path.
        /// </value>
        public string PhysicalPath { get; set; }

        /// <summary>
        /// Gets or sets the name of the default application pool.
        /// </summary>
        /// <value>
        /// The name of the default application pool.
        /// </value>
        public string DefaultApplPoolName { get; set; }

        /// <summary>
        /// Finds the web application at a virtual path.
        /// </summary>
        /// <param name="site">The site.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <returns>Web Application</returns>
        public static IWebApplication FindWebApplicationAtVirtualPath(IWebSite site, string virtualPath)
        {
            // Ordinal, case-insensitive match. Returns null when no application has exactly this
            // virtual path; parents are not searched.
            return site.Applications.FirstOrDefault(application => application.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the Folder Path to the Associated node in the Web Site structure for a specific Virtual Path.
        /// </summary>
        /// <param name="site">Web Site Node.</param>
        /// <param name="virtualPath">The Virtual Path.</param>
        /// <param name="parentVirtualPath">parentVirtualPath.</param>
        /// <param name="parentPhysicalPath">parentPhysicalPath.</param>
        /// <param name="isVirtualDirPath">If true indicates that the path found was a virtual directory.</param>
        /// <param name="virtualDirPath">Virtual Directory Path.</param>        
        /// <returns>
        /// Returns the node under where the application can be placed.
        /// In case the Virtual Path is not associated to any node it will return String.Empty.
        /// </returns>        
        private static string GetAssociatedFolderPath(IWebSite site, string virtualPath, out string parentVirtualPath, out string parentPhysicalPath, out bool isVirtualDirPath, out string virtualDirPath)
        {
            parentPhysicalPath = string.Empty;
            parentVirtualPath = string.Empty;
            isVirtualDirPath = false;
            virtualDirPath = string.Empty;

            // An empty search path means the site root; this is the final candidate the outer loop
            // reaches.
            if (string.IsNullOrEmpty(virtualPath))
            {
                virtualPath = "/";
            }

            foreach (IWebApplication application in site.Applications)
            {
                // Within one application, an exact application match wins over its virtual
                // directories. Across applications, the first one in site.Applications order that
                // matches returns.
                if (application.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase))
                {
                    parentPhysicalPath = application.Folder;
                    parentVirtualPath = application.VirtualPath;

                    return application.Folder;
                }
                else
                {
                    // Virtual directories are compared by AbsoluteVirtualPath, but the relative
                    // VirtualPath is what is handed back in virtualDirPath. The caller prefixes
                    // the folder suffix with that relative path.
                    var virtualDir = application.VirtualDirectories.Where(vd => vd.AbsoluteVirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (virtualDir != null)
                    {
                        parentPhysicalPath = application.Folder;
                        parentVirtualPath = application.VirtualPath;
                        isVirtualDirPath = true;
                        virtualDirPath = virtualDir.VirtualPath;

                        return application.Folder;
                    }
                }
            }

            // An empty result tells the caller to retry with a shorter parent path.
            return string.Empty; // Did not find the default folder
        }

        /// <summary>
        /// Gets the default folder structure.
        /// </summary>
        /// <param name="site">The site.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="foldersToCreate">The folders to create.</param>
        /// <param name="parentVirtualPath">parentVirtualPath.</param>
        /// <param name="parentPhysicalPath">parentPhysicalPath.</param>
        /// <returns>Path</returns>
        public static string GetDefaultFolderStructure(IWebSite site, string virtualPath, out List<string> foldersToCreate, out string parentVirtualPath, out string parentPhysicalPath)
        {
            if (site == null)
            {
                throw new ArgumentNullException("site");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("virtualPath", string.Format(Properties.Resources.ExMsgIllFormedVirtualPath, virtualPath));
            }

            foldersToCreate = new List<string>();

            string path;

            string[] split = virtualPath.Split('/');

            StringBuilder virtualPathToSearch = new StringBuilder();

            int counter = 0;

            do
            {
                // Recreate the VirtualPath from pieces
                virtualPathToSearch.Remove(0, virtualPathToSearch.Length);

                // Rebuild the candidate path from the segments, dropping one more trailing segment
                // on each pass. For "/a/b/c" the split is ["", "a", "b", "c"], so pass 1 searches
                // "/a/b/c", pass 2 "/a/b" and pass 3 "/a". The next pass builds an empty string,
                // which GetAssociatedFolderPath searches as "/". Empty segments from leading or
                // doubled slashes are skipped.
                for (int index = split.Length - (++counter); index >= 0; index--)
                {
                    if (!string.IsNullOrEmpty(split[(split.Length - index) - counter]))
                    {
                        virtualPathToSearch.AppendFormat("/{0}", split[(split.Length - index) - counter]);
                    }
                }

                bool isVirtualDirPath;
                string virtualDirPath;

                // parentVirtualPath and parentPhysicalPath are overwritten on every pass, so after
                // the loop they describe the node that matched.
                path = GetAssociatedFolderPath(site, virtualPathToSearch.ToString(), out parentVirtualPath, out parentPhysicalPath, out isVirtualDirPath, out virtualDirPath);

                if (!string.IsNullOrEmpty(path))
                {
                    StringBuilder foundFolderPath = new StringBuilder();

                    StringBuilder foundVirtualPath = new StringBuilder();

                    if (isVirtualDirPath)
                    {
                        foundFolderPath.AppendFormat(virtualDirPath.Replace("/", "\\"));

                        foundVirtualPath.Append(virtualDirPath);
                    }

                    // Append the segments dropped before the match, in order, under the found
                    // folder. If "/a" matched on pass 3, this adds "\b\c" to the folder and
                    // records "/b" and then "/b/c" as folders to create. These paths are relative
                    // to the matched node, or start with virtualDirPath when the match was a
                    // virtual directory.
                    for (int index2 = counter; index2 > 1; index2--)
                    {
                        foundFolderPath.AppendFormat(@"\{0}", split[(split.Length - index2) + 1]);

                        foundVirtualPath.AppendFormat("/{0}", split[(split.Length - index2) + 1]);

                        foldersToCreate.Add(foundVirtualPath.ToString());
                    }

                    foldersToCreate.Remove(virtualDirPath);

                    // The matched folder and the suffix are joined without a separator; the suffix
                    // supplies its own leading backslash. Environment variable references in the
                    // stored folder are expanded only after the join, so the returned path is
                    // expanded.
                    path = Environment.ExpandEnvironmentVariables(string.Format("{0}{1}", path, foundFolderPath));
                }
            }
            while (string.IsNullOrEmpty(path));

            IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.GetDefaultFolderStructure] The Default file path for '{0}' under website '{1}' is '{2}'.", virtualPath, site.Name, path));

            return path;
        }

        /// <summary>
        /// Checks if the Virtual Path provided is available to be used.
        /// </summary>
        /// <param name="webSite">Web Site Node.</param>
        /// <param name="virtualPath">Virtual Path.</param>
        /// <returns>Returns a Boolean value indicating if that virtual path is free.</returns>
        public static bool CheckIfVirtualPathIsFree(IWebSite webSite, string virtualPath)
        {
            // These locals only satisfy the ref parameters of the overload; their results are
            // discarded.
            List<string> foldersToCreate = new List<string>();

            string parentPhysicalPath = string.Empty;
            string parentVirtualpath = string.Empty;
            string applicationFilePath = string.Empty;

            return CheckIfVirtualPathIsFree(webSite, virtualPath, ref foldersToCreate, ref parentPhysicalPath, ref parentVirtualpath, ref applicationFilePath);
        }

        /// <summary>
        /// Checks if the Virtual Path provided is available to be used.
        /// </summary>
        /// <param name="webSite">Web Site Node.</param>
        /// <param name="virtualPath">The Virtual Path.</param>
        /// <param name="virtualPathsInNode">Virtual Paths contained in the provided node.</param>
        /// <param name="parentPhysicalPath">Path containing the parent physical path.</param>
        /// <param name="parentVirtualpath">Path containing the parent virtual path.</param>
        /// <param name="applicationFilePath">Application Path where the application will be created.</param>
        /// <returns>
        /// Returns a Boolean value indicating if that virtual path is free.
        /// </returns>
        public static bool CheckIfVirtualPathIsFree(IWebSite webSite, string virtualPath, ref List<string> virtualPathsInNode, ref string parentPhysicalPath, ref string parentVirtualpath, ref string applicationFilePath)
        {
            if (webSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The web site was not specified.");
                throw new ArgumentNullException("webSite");
            }

            IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] SiteId: {0} virtualPath: '{1}'", webSite.Id, virtualPath));

            // The root is always treated as in use. The comparison is exact, so only the literal
            // "/" takes this branch.
            if (virtualPath.Equals("/"))
            {
                IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The virtual path '{0}' is the root so is considered to be in use.", virtualPath));
                return false;
            }

            try
            {
                // This also fills virtualPathsInNode, parentVirtualpath and parentPhysicalPath, so
                // the ref arguments change even when the path later turns out not to be free.
                applicationFilePath = GetDefaultFolderStructure(webSite, virtualPath, out virtualPathsInNode, out parentVirtualpath, out parentPhysicalPath);

                IWebApplication parentApp = FindWebApplicationAtVirtualPath(webSite, parentVirtualpath);

                if (parentApp != null)
                {
                    // Drop paths that already exist as virtual directories of the parent
                    // application so they are not created again. Removal is by exact,
                    // case-sensitive string match.
                    foreach (IVirtualDirectory virtualDir in parentApp.VirtualDirectories)
                    {
                        virtualPathsInNode.Remove(virtualDir.VirtualPath);
                    }
                }

                foreach (IWebApplication application in webSite.Applications)
                {
                    // Any application at exactly this path, ignoring case, makes the path
                    // unavailable.
                    if (virtualPath.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase))
                    {
                        IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The virtual path '{0}' is in use and not available.", virtualPath));
                        return false;
                    }

                    // Virtual directories are matched by their AbsoluteVirtualPath here, not their
                    // VirtualPath.
                    if (application.VirtualDirectories.Any(vd => virtualPath.Equals(vd.AbsoluteVirtualPath, StringComparison.OrdinalIgnoreCase)))
                    {
                        IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The virtual path '{0}' is in use and not available.", virtualPath));
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                IisTracer.Tracer.WriteError(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] Exception for siteId {0} and virtual path '{1}' was: {2}", webSite.Id, virtualPath, e));
                // Log with the site and path for context, then rethrow with the original stack
                // trace.
                throw;
            }
        }
    }
}

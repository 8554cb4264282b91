/*
 * Gives the WING library access to files under the web application's App_Data/WING folder,
 * resolving paths through the current HTTP context when the adaptor is created. Listing returns
 * paths relative to that folder, with directories marked by a trailing slash, and streams are
 * opened only for files that exist. Application attributes and configuration values are not kept:
 * reads return null and writes are discarded.
 */
using System;
using System.IO;
using System.Web;
using com.obrotro.wing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Helpers;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public class WingStaticEnvAdaptor : StaticEnvironmentAdaptor
    {
        private const string WingResourceRelativePath = "~/App_Data/WING";
        private const string WebInterfaceEventIdsFile = "/WebInterfaceEventIds.txt";
        public const string ResbundleEventLog = "eventlog_strings";
        public const string ResbundleCommonStrings = "common_strings";

        private readonly string wingResourcesPath;
        private readonly string webApplicationPath;

        public WingStaticEnvAdaptor()
        {
            // Without a current context and server, both paths stay null, so the resource methods
            // later log a warning and return an empty list or null.
            if ((HttpContextBaseUtilities.Current != null) &&
                (HttpContextBaseUtilities.Current.Server != null))
            {
                wingResourcesPath = HttpContextBaseUtilities.Current.Server.MapPath(WingResourceRelativePath);
                webApplicationPath = HttpContextBaseUtilities.Current.Server.MapPath("~");
                RequestingApplication = HttpContextBaseUtilities.Current.Request.ApplicationPath;
            }
        }

        public string RequestingApplication { get; private set; }

        #region StaticEnvironmentAdaptor Implementation

        public string[] listResourcePath(String root, String path)
        {
            if (wingResourcesPath == null)
            {
                TraceHelper.Tracer.WriteWarning("No resources path is registered. Failed to list resource paths.");
                return new String[] { };
            }

            string rootPath = wingResourcesPath;

            String[] files;
            String[] directories;

            try
            {
                // A missing or unreadable directory yields an empty list here rather than an
                // exception. Files and directories are read separately so that a failure in one
                // does not lose the other.
                files = Directory.GetFiles(rootPath + path);
            }
            catch (Exception)
            {
                files = new String[] { };
            }

            try
            {
                directories = Directory.GetDirectories(rootPath + path);
            }
            catch (Exception)
            {
                directories = new String[] { };
            }

            // Files come first in the result, followed by directories.
            var result = new String[files.Length + directories.Length];

            for (int i = 0; i < files.Length; i++)
            {
                // Stripping the root prefix gives a path relative to the WING folder: a file at
                // rootPath plus "/icons/a.png" becomes "/icons/a.png".
                result[i] = files[i].Substring(rootPath.Length);
            }

            for (int i = 0; i < directories.Length; i++)
            {
                result[i + files.Length] = directories[i].Substring(rootPath.Length) + "/";
            }

            return result;
        }

        public Stream getResourceStream(string root, string path)
        {
            if (wingResourcesPath == null)
            {
                TraceHelper.Tracer.WriteWarning("No resources path is registered. Failed to find resource stream.");
                return null;
            }

            // path is appended to the folder by plain string concatenation, so it must carry its
            // own leading separator.
            var file = new FileInfo(wingResourcesPath + path);

            // Returns null for a file that does not exist; otherwise the caller receives the open
            // stream.
            return (file.Exists) ? new StreamReader(wingResourcesPath + path).BaseStream : null;
        }

        public object getApplicationAttribute(String name)
        {
            return null;
        }

        public void setApplicationAttribute(String name, object value)
        {
        }

        public string getConfigurationValue(String key)
        {
            return null;
        }

        #endregion
    }
}

/*
 * Builds a transformer that wraps the launch of each resource from the source provider so that the
 * ICA file parsed from App_Data/default.ica is applied as an override. The physical path is
 * resolved once, when the transformer is created, so an HttpContext must be current at that
 * moment. Without a path the transformer still wraps launches, but its accessor returns null and
 * OverrideIcaFileLaunch then launches without an override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.Web.Helpers;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;
using TraceHelper = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using Configuration = com.obrotro.wing.config.Configuration;

    /// <summary>
    /// This transformer overrides the ICA file of each launch with the default.ica file from the App_Data folder.
    /// </summary>
    public class DefaultIcaTransformerFactory : ITransformerFactory
    {
        private const string DefaultIcaAppRelativePath = "~/App_Data/default.ica";

        /// <summary>
        /// Used by ParseIcaContent to decode the watched file's bytes as UTF-8.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);

        /// <summary>
        /// Passed as the period to the FileContentWatcher created in CreateTransformer.
        /// </summary>
        private static readonly TimeSpan updatePeriod = TimeSpan.FromMinutes(1);

        private static readonly Tracer tracer = TraceHelper.Tracer;

        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, Configuration configuration, Dictionary<string, object> transformerParams)
        {
            Func<Dictionary<object, object>, Context,AppLaunchParams, ICAFile> getIcaFile;

            // Null here means there was no HttpContext or MapPath failed; GetPhysicalPath has
            // already logged either case.
            string physicalPath = GetPhysicalPath(DefaultIcaAppRelativePath);
            if (physicalPath != null)
            {
                FileContentWatcher<ICAFile> defaultIcaFileWatcher = new FileContentWatcher<ICAFile>(physicalPath, ParseIcaContent, updatePeriod);
                // One watcher is shared by every launch through this transformer. The three launch
                // arguments are ignored, and each launch reads the watcher's current Value, which
                // may itself be null.
                getIcaFile = (launchParams, context, appLaunchParams) => defaultIcaFileWatcher.Value;
            }
            else
            {
                tracer.WriteError("Disabling DefaultIcaTransformer functionality, unable to obtain path for default.ica file");
                getIcaFile = (launchParams, ctx,appLaunchParams) => null;
            }

            return new OverrideIcaFileTransformer(getIcaFile, source);
        }

        /// <summary>
        /// Maps a "~/" path to a disk path with Server.MapPath and never throws: an exception from
        /// MapPath is logged and turned into null.
        /// </summary>
        private static string GetPhysicalPath(string appRelativePath)
        {
            HttpContextBase context = HttpContextBaseUtilities.Current;
            if (context != null)
            {
                try
                {
                    return context.Server.MapPath(appRelativePath);
                }
                catch (Exception exception)
                {
                    tracer.WriteError("Failed to find path for application relative path '{0}' : {1}", appRelativePath, exception);
                }
            }
            else
            {
                tracer.WriteError("No HttpContext");
            }
            return null;
        }

        private static ICAFile ParseIcaContent(byte[] icaBytes)
        {
            using (TextReader reader = new StringReader(encoding.GetString(icaBytes)))
            {
                return ICAFile.fromReader(reader, true);
            }
        }
    }
}

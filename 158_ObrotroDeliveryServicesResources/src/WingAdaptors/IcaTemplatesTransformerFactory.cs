/*
 * Builds a transformer whose launches take their ICA override from a named template when the
 * launch asks for one, and otherwise from App_Data/default.ica. CreateTransformer resolves both
 * paths and lists the templates folder once. It then hands a TemplateIcaFileCreator to
 * OverrideIcaFileTransformer through a lambda, and each launch calls GetIcaFile with its
 * AppLaunchParams. Template files added to the folder after creation are not seen, because the
 * list is built only here. If default.ica's path cannot be resolved, templates are not used
 * either, and every launch proceeds without an override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;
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
    /// This transformer overrides the ICA file of each launch with an ICA file from the App_Data folder.
    /// Named ICA templates are also supported:
    /// when the launch parameters name an ICA template, the template file of that name (without extension) is taken
    /// from the templates folder; otherwise default.ica is used.
    /// </summary>
    public class IcaTemplatesTransformerFactory : ITransformerFactory
    {
        private static readonly Encoding encoding = new UTF8Encoding(false);

        private const string DefaultIcaAppRelativePath = "~/App_Data/default.ica";
        private const string IcaTemplatesFolderAppRelativePath = "~/App_Data/templates/";

        private static readonly Tracer tracer = TraceHelper.Tracer;

        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, Configuration configuration, Dictionary<string, object> transformerParams)
        {
            Func<Dictionary<object,object>, Context, AppLaunchParams, ICAFile> getIcaFile;

            string physicalPath = GetPhysicalPath(DefaultIcaAppRelativePath);
            // This can be null even when physicalPath is not, if MapPath fails for the folder
            // alone; the check below then yields no templates.
            string icaTemplatesDirectory = GetPhysicalPath(IcaTemplatesFolderAppRelativePath);
            if (physicalPath == null)
            {
                tracer.WriteError("Disabling IcaTemplatesTransformerFactory functionality, unable to obtain path for default.ica file");
                getIcaFile = (launchParams, ctx, appLaunchParams) => null;
            }
            else
            {
                tracer.WriteVerbose("Looking for default.ica at path: {0}", physicalPath);
                tracer.WriteVerbose("Looking for template ica files in folder: {0}", icaTemplatesDirectory);

                // A missing or unresolved templates folder gives an empty array, so only
                // default.ica is offered.
                FileInfo[] icaTemplates = (!string.IsNullOrEmpty(icaTemplatesDirectory) && Directory.Exists(icaTemplatesDirectory))
                    ? GetFiles(icaTemplatesDirectory, "*.ica")
                    : new FileInfo[0];

                // The FileInfo is created whether or not the file exists; Exists is only logged,
                // and the watcher is created either way.
                FileInfo defaultIcaFile = new FileInfo(physicalPath);

                // Guards the information lines so ToArrayString is not built when informational
                // tracing is off.
                if (tracer.TraceInfo)
                {
                    tracer.WriteInformation("Default ica file found?: {0}", defaultIcaFile.Exists);
                    tracer.WriteInformation("Found {0} template ica files: {1}", icaTemplates.Length, icaTemplates.ToArrayString());
                }

                TemplateIcaFileCreator creatorObject = new TemplateIcaFileCreator(defaultIcaFile, icaTemplates);
                getIcaFile = (launchParams, ctx, appLaunchParams) => creatorObject.GetIcaFile(appLaunchParams);
            }

            return new OverrideIcaFileTransformer(getIcaFile, source);
        }

        /// <summary>
        /// The folder comes from MapPath and is absolute, so Directory.GetFiles returns rooted
        /// paths. Path.Combine returns a rooted second argument unchanged, so each FileInfo points
        /// at the listed file.
        /// </summary>
        private static FileInfo[] GetFiles(string folder, string pattern)
        {
            string[] files = Directory.GetFiles(folder, pattern);
            FileInfo[] fileInfos = files.Select(name => new FileInfo(Path.Combine(folder, name))).ToArray();
            return fileInfos;
        }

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

        /// <summary>
        /// Holds one FileContentWatcher for default.ica and one per template. All of them are
        /// created in the constructor and read on every launch.
        /// </summary>
        private class TemplateIcaFileCreator
        {
            private readonly FileContentWatcher<ICAFile> defaultIcaFileWatcher;
            private readonly Dictionary<string, FileContentWatcher<ICAFile>> templateIcaFileWatchers;

            public TemplateIcaFileCreator(FileInfo defaultIcaPath, params FileInfo[] namedIcaTemplates)
            {
                defaultIcaFileWatcher = CreateWatcher(defaultIcaPath);
                // Keys are file names without their extension, compared ignoring case, so
                // templates/Kiosk.ica is found for a requested template "kiosk" or "KIOSK".
                templateIcaFileWatchers = namedIcaTemplates.ToDictionary(
                    file => Path.GetFileNameWithoutExtension(file.FullName),
                    CreateWatcher,
                    StringComparer.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Falls back to default.ica in three cases: there are no AppLaunchParams or no
            /// IcaTemplate, the template name is unknown, or a known template's watcher Value is
            /// null. For example, IcaTemplate "Kiosk" with templates/Kiosk.ica present returns the
            /// parsed Kiosk file, while "Missing" returns default.ica's content, which may itself
            /// be null.
            /// </summary>
            public ICAFile GetIcaFile(AppLaunchParams appLaunchParameters)
            {
                string template = (appLaunchParameters != null) ? appLaunchParameters.IcaTemplate : null;
                return GetTemplateIcaFile(template) ?? GetDefaultIca();
            }

            private ICAFile GetTemplateIcaFile(string template)
            {
                if (template == null)
                {
                    tracer.WriteVerbose("No ica template requested");
                    return null;
                }

                tracer.WriteVerbose("Find ica template: '{0}'", template);

                // GetOrDefault gives null for a name that has no watcher.
                FileContentWatcher<ICAFile> fileWatcher = templateIcaFileWatchers.GetOrDefault(template);

                if (ReferenceEquals(fileWatcher, null))
                {
                    tracer.WriteVerbose("Template '{0}' not found", template);
                    return null;
                }

                ICAFile ret = fileWatcher.Value;
                if (ReferenceEquals(ret, null))
                {
                    tracer.WriteVerbose("File not found for template '{0}'", template);
                }

                return ret;
            }

            private ICAFile GetDefaultIca()
            {
                tracer.WriteVerbose("Use default.ica template");

                ICAFile ret = defaultIcaFileWatcher.Value;
                
                if (ReferenceEquals(ret, null))
                {
                    tracer.WriteVerbose("default.ica not found");
                }
                
                return ret;
            }

            /// <summary>
            /// The same one-minute period applies to the default.ica watcher and to each template
            /// watcher.
            /// </summary>
            private static readonly TimeSpan updatePeriod = TimeSpan.FromMinutes(1);

            private static FileContentWatcher<ICAFile> CreateWatcher(FileInfo file)
            {
                return new FileContentWatcher<ICAFile>(file.FullName, ParseIcaContent, updatePeriod);
            }

            /// <summary>
            /// Decodes the bytes as UTF-8 text and parses it with ICAFile.fromReader; the reader is
            /// disposed once parsing returns.
            /// </summary>
            private static ICAFile ParseIcaContent(byte[] icaBytes)
            {
                using (TextReader reader = new StringReader(encoding.GetString(icaBytes)))
                {
                    return ICAFile.fromReader(reader, true);
                }
            }
        }
    }
}

/*
 * Reads an icon file for a configured location under the current web application's root. It
 * returns IcoData only when the bytes load as a System.Drawing.Icon. An empty location, a missing
 * file or unparseable content each return null instead of throwing, and only the parse failure is
 * also written to the event log.
 */
using System;
using System.Drawing;
using System.IO;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Helpers;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public class ImageFileReader : IImageReader
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public IcoData ReadIcoData(string imageLocation)
        {
            // Checked before the HTTP context is fetched, so an empty location needs no current
            // request.
            if (string.IsNullOrEmpty(imageLocation))
            {
                Tracer.WriteError("Ignoring missing image location");
                return null; // cheaper to do this prior to getting the HttpContext.
            }

            var context = HttpContextBaseUtilities.Current;
            // The location is read as relative to the application root, so "images/app.ico" is
            // mapped as "~/images/app.ico".
            var physicalPath = context.Server.MapPath("~/" + imageLocation);

            if (!File.Exists(physicalPath))
            {
                Tracer.WriteError("Failed to find ico file at location '{0}'", physicalPath);
                return null;
            }

            var data = File.ReadAllBytes(physicalPath);
            if (!IsValidIco(data))
            {
                GenericApplicationsLogger.LogInvalidIcoFileError(physicalPath, null);
                Tracer.WriteError("Failed to load file at location '{0}' as ico", physicalPath);
                return null;
            }

            return new IcoData(data);
        }

        private static bool IsValidIco(byte[] content)
        {
            try
            {
                using (var stream = new MemoryStream(content))
                {
                    // Building the Icon and reading Size makes System.Drawing parse the data, and
                    // any exception it raises counts as an invalid file.
                    using (var test = new System.Drawing.Icon(stream))
                    {
                        // Force evaluation of icon
                        var size = test.Size;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("Unable to parse icon file: " + ex);
            }

            return false;
        }
    }
}

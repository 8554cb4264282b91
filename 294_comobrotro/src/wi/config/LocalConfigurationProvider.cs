using System;
using System.IO;
using com.obrotro.wing;
using System.Globalization;

namespace com.obrotro.wi.config
{
    public class LocalConfigurationProvider : LocalConfigurationProviderBase
    {
        public LocalConfigurationProvider(StaticEnvironmentAdaptor envAdaptor, ReloadHandler reloadHandler, String configurationLocation, CultureInfo defaultLocale)
            :base(envAdaptor, reloadHandler, configurationLocation, defaultLocale)
        {
        }

        /// <summary>
        /// Returns a stream to read the specified filename.
        /// </summary>
        /// <param name="filename">Name of the file to return. Can be a full path.</param>
        /// <returns>A stream to read the file.</returns>
        protected override Stream getConfigStream(string filename)
        {
            Stream stream = null;
            string configurationFolder = getConfigurationFolder();
            // A rooted folder is opened from disk, while any other value is read as a packaged
            // resource under a leading "/". The folder is joined to the file name by plain
            // concatenation, so it must already end with a separator.
            if (Path.IsPathRooted(configurationFolder))
            {
                stream = new FileStream(configurationFolder + filename, FileMode.Open, FileAccess.Read);
            }
            else
            {
                stream = envAdaptor.getResourceStream(StaticEnvironmentAdaptorConst.CONFIG, "/" + configurationFolder + filename);
            }
            // Only the resource branch can leave this null, because opening a missing file with
            // FileMode.Open throws. The exception reports the configured location, not the file
            // name.
            if (stream == null)
            {
                throw new FileNotFoundException(configurationLocation);
            }
            return stream;
        }
    }
}

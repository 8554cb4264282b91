/*
 * Turns a TextFileLoggerConfigSection into a TextFileLogger, first expanding a leading '~' in the
 * file name.
 */
using System;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Interfaces;
 
namespace Obrotro.DeliveryServices.Logging
{
    public class TextFileLoggerFactory : IConfiguredObjectFactory
    {
        public object CreateObject(ConfigurationElement section)
        {
            return CreateLogger(section as TextFileLoggerConfigSection);
        }

        private static TextFileLogger CreateLogger(TextFileLoggerConfigSection textFileLoggerConfig)
        {
            if (textFileLoggerConfig == null)
            {
                // This is also reached when CreateObject receives a section of another type, since
                // the 'as' cast gives null.
                throw new ArgumentOutOfRangeException("textFileLoggerConfig");
            }

            // a leading '~' is resolved relative to the configuration file's directory
            var fileName = textFileLoggerConfig.FileName;
            if (fileName.StartsWith("~"))
            {
                var configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                configFile = Path.GetDirectoryName(configFile);
                fileName = fileName.Substring(1);
                fileName = fileName.TrimStart('\\');
                fileName = Path.Combine(configFile, fileName);
            }

            return new TextFileLogger(fileName);
        }
    }
}

/*
 * A configuration section holding the single required file path that TextFileLoggerFactory uses to
 * create a TextFileLogger.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.Logging
{
    public class TextFileLoggerConfigSection : ConfigurationSection
    {
        public const string FileNameElement = "fileName";

        /// <summary>
        /// A leading '~' in the path is resolved by the factory against the configuration file's
        /// directory.
        /// </summary>
        [ConfigurationProperty(FileNameElement, IsRequired = true, IsKey = false)]
        public String FileName
        {
            get
            {
                return this[FileNameElement] as string;
            }
            set
            {
                this[FileNameElement] = value;
            }
        }
    }
}

/*
 * Holds the paths of a template data file and a template log file, and rejects either one at
 * construction if it is empty or does not name an existing file.
 */
using System;
using System.IO;
namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
	public class TemplateDatabaseFiles
	{
		public string TemplateDataFile { get; private set; }

		public string TemplateLogFile { get; private set; }

		public TemplateDatabaseFiles(string templateDataFile, string templateLogFile)
		{
			// Existence is checked only here, so a file deleted later still leaves the stored path
			// in place.
			if (string.IsNullOrEmpty(templateDataFile) || !File.Exists(templateDataFile))
			{
				throw new ArgumentException("templateDataFile");
			}
			if (string.IsNullOrEmpty(templateLogFile) || !File.Exists(templateLogFile))
			{
				throw new ArgumentException("templateLogFile");
			}
			this.TemplateDataFile = templateDataFile;
			this.TemplateLogFile = templateLogFile;
		}
	}
}

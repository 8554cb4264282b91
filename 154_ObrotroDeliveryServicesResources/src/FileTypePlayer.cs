/*
 * A plain settable record for a file player: its name, description, MIME types, file extensions,
 * parameters string and a default flag.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class FileTypePlayer
    {
        public bool IsDefault
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Neither array is initialised here, so both are null until set.
        /// </summary>
        public string[] MimeTypes
        {
            get;
            set;
        }

        public string[] FileExtensions
        {
            get;
            set;
        }

        public string Parameters
        {
            get;
            set;
        }
    }
}

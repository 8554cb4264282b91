/*
 * Holds one key and value pair; ToString joins them with a dash, so Key "Port" and Value "80" give
 * "Port - 80".
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    public class ReviewItem
    {
        [Localizable(false)]
        public override string ToString()
        {
            return string.Format("{0} - {1}", Key, Value);
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
} 

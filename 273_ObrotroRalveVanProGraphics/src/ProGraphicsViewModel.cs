/*
 * Presents the packed quality Value of a ProGraphicsObj as separate Min and Max properties. The
 * constructor splits the current Value once, and each setter stores its half and immediately
 * repacks both halves into Value. Range checks therefore happen only in the data object's
 * validation.
 */
using System.ComponentModel;
using Obrotro.RalveVan.ProGraphics.Resources;

namespace Obrotro.RalveVan.ProGraphics
{
    public class ProGraphicsViewModel : INotifyPropertyChanged
    {
        ProGraphicsObj _dataObject;

        /// <summary>
        /// No data object is attached here, so the Min and Max setters cannot be used with an
        /// instance built this way.
        /// </summary>
        public ProGraphicsViewModel()
        {
        }

        public ProGraphicsViewModel(object dataObject)
        {
            // The cast throws InvalidCastException for any argument that is not a ProGraphicsObj.
            _dataObject = (ProGraphicsObj)dataObject;
            int minMax = _dataObject.Value;
            max = (minMax >> 16);
            min = (minMax & 0x0FFFF);
        }

        /// <summary>
        /// Rebuilds Value from the current fields; max 80 and min 30 give 5242880 | 30 = 5242910.
        /// </summary>
        void setValue()
        {
            int upper = (max << 16);
            int lower = min;
            int maxQualityValue = (upper | lower);
            _dataObject.Value = maxQualityValue;
        }

        private int max;
        public int Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                setValue();
            }
        }

        private int min;
        public int Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
                setValue();
            }
        }

        /// <summary>
        /// Fills the MinMax_Quality resource format with min as argument 0 and max as argument 1.
        /// </summary>
        public string FormattedProGraphicsMinMaxDisplay
        {
            get
            {
                string s = ProGraphicsresources.MinMax_Quality;
                return string.Format(s, min, max);
            }
        }

        protected virtual void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
     }
}

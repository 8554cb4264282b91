/*
 * Holds one Flash URL rule, made of an action token, a URL pattern and an optional Flash instance,
 * and converts it to and from the one-line text form "<Action> <UrlPattern> [Instance]". Serialize
 * and DeSerialize define that text form. The list view model parses stored strings through the
 * string constructor and writes entries back through Serialize. The edit dialog changes a copy
 * made by the copy constructor. Every property setter raises PropertyChanged so bound views
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace Obrotro.ICA.MultimediaPolicies
{
    public class HDXFlashUrlCompatibilityEntry : INotifyPropertyChanged
    {
        private string _action;
        private string _urlPattern;
        private string _flashInstance;

        /// <summary>
        /// These are the three action tokens written as the first word of the text form;
        /// ActionDisplay maps only CLIENT and SERVER to resource text.
        /// </summary>
        public const string FlashUrlActionClient = "CLIENT";
        public const string FlashUrlActionServer = "SERVER";
        public const string FlashUrlActionBlock = "BLOCK";

        /// <summary>
        /// Default Constructor
        /// </summary>
        public HDXFlashUrlCompatibilityEntry()
        {
            // A new entry starts as CLIENT with a null pattern and instance, so Serialize gives
            // "CLIENT " with an empty pattern after the space.
            _action = FlashUrlActionClient;
        }

        /// <summary>
        /// Copies the three fields directly, bypassing the setters, so no PropertyChanged is
        /// raised; HdxFlashUrlCompatString is not copied.
        /// </summary>
        public HDXFlashUrlCompatibilityEntry(HDXFlashUrlCompatibilityEntry hdxFlashEntry)
        {
            _action = hdxFlashEntry.Action;
            _urlPattern = hdxFlashEntry.UrlPattern;
            _flashInstance = hdxFlashEntry.FlashInstance;
        }

        /// <summary>
        /// Keeps the raw text in HdxFlashUrlCompatString, then parses it into the three fields
        /// through their setters.
        /// </summary>
        public HDXFlashUrlCompatibilityEntry(string s)
        {
            HdxFlashUrlCompatString = s;
            DeSerialize(s);
        }

        public string Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
                OnPropertyChanged("Action");
            }
        }

        public string ActionDisplay
        {
            get
            {
                string str;    
                // BLOCK and any unrecognised token fall to the default branch and are shown as the
                // raw token.
                switch(_action)
                {
                    case FlashUrlActionClient:
                        str = Properties.Resources.ActionRenderClient;
                        break;
                    case FlashUrlActionServer:
                        str = Properties.Resources.ActionRenderServer;
                        break;
                    default:
                        str = _action;
                        break;
                }
                return str;
            }
        }

        public string UrlPattern
        {
            get
            {
                return _urlPattern;
            }
            set
            {
                _urlPattern = value;
                OnPropertyChanged("UrlPattern");

            }
        }

        public string FlashInstance
        {
            get
            {
                return _flashInstance;
            }
            set
            {
                _flashInstance = value;
                OnPropertyChanged("FlashInstance");
            }
        }

        //Display string for Flash Instance
        public string FlashDisplay
        {
            get
            {
                if (_flashInstance == null || _flashInstance.Length == 0)
                {
                    return Properties.Resources.AnyInstance;
                }
                else
                {
                    return _flashInstance;
                }
            }
        }

        private string _hdxFlashUrlCompatString;
        public string HdxFlashUrlCompatString
        {
            get
            {
                return _hdxFlashUrlCompatString;
            }
            set
            {
                _hdxFlashUrlCompatString = value;
                OnPropertyChanged("HdxFlashUrlCompatString");
            }
        }

        /// <summary>
        /// Serialize URL Action, Pattern and Flash Instance to HdxFlashUrlCompatString
        /// </summary>
        /// <remarks>
        ///  Following the order to write into INI file and in one line.
        ///  <Action> <UriPattern> [Flash Instance]
        /// </remarks>
        public string Serialize()
        {
            StringBuilder sb = new StringBuilder();
            // Null parts format as empty text. For example, action SERVER with pattern p gives
            // "SERVER p", and adding instance i gives "SERVER p i".
            sb.AppendFormat("{0} {1}", Action, UrlPattern);
            if(FlashInstance!=null && FlashInstance.Length>0)
            {
                sb.AppendFormat(" {0}", FlashInstance);
            }
            return sb.ToString();
        }

        public void DeSerialize(string hdxFlashUrlString)
        {
            // Split(null) splits on any whitespace character and keeps empty parts, so two spaces
            // in a row produce an empty field between them.
            string[] hdxFlashUrlArray = hdxFlashUrlString.Split(null);
            // Two or more parts are read as action, pattern and optional instance; anything after
            // the third part is ignored, so "BLOCK p i extra" never reads extra.
            if (hdxFlashUrlArray.Length >= 2)
            {
                Action = hdxFlashUrlArray[0];
                UrlPattern = hdxFlashUrlArray[1];
                if (hdxFlashUrlArray.Length > 2)
                {
                    FlashInstance = hdxFlashUrlArray[2];
                }
            }
            else
            {
                // A single part is taken as a bare pattern, so "p" becomes SERVER p; an empty
                // string also lands here and gives an empty pattern.
                if (hdxFlashUrlArray.Length == 1)
                {
                    //Default to Render Server if not defined
                    Action = FlashUrlActionServer;
                    UrlPattern = hdxFlashUrlArray[0];
                }
                else
                {
                    throw new InvalidOperationException("Invalid HDX Flash Url Compatibility string format");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}

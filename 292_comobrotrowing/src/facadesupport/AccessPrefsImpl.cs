/*
 * Holds the launch preferences a client can set, and turns them to and from a string-keyed
 * dictionary. persist writes every preference as a string under a fixed key, writing null as the
 * empty string. recover reads the same keys back and accepts the empty string as "unset". It
 * parses all fourteen keys into locals before touching any property, so a failed read leaves the
 * object unchanged. Equals, GetHashCode and ToString cover every preference except
 * AllowClearTypeRemoting, which takes part only in persist and recover.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.facadesupport
{
    /// <summary>
    /// Contains a set of preferences that a client may modify before starting 
    /// to launch an application.
    /// </summary>
    public sealed class AccessPrefsImpl : AccessPrefs
    {
        /// <summary>
        /// These dictionary keys are shared by persist and recover, and recover returns false when
        /// any key yields no string, so renaming one stops earlier persisted dictionaries from
        /// recovering.
        /// </summary>
        static readonly string DISPLAYSIZE_NAME = "AppDispSize";
        static readonly string PRINTERMAPPING_NAME = "PrinterMapping";
        static readonly string SPECIALFOLDERREDIRECTION_NAME = "SpecialFolderRedirection";
        static readonly string COMPORTMAPPING_NAME = "COMPortMapping";
        static readonly string VIRTUALCOMPORT_NAME = "VirtualCOMPortEmulation";
        static readonly string KEYPASSTHROUGH_NAME = "KeyPassthrough";
        static readonly string BANDWIDTH_NAME = "Bandwidth";
        static readonly string COLORDEPTH_NAME = "ColorDepth";
        static readonly string AUDIOQUALITY_NAME = "AudioQuality";
        static readonly string SMARTCARDAUTH_NAME = "SmartCardAuth";
        static readonly string PASSTHROUGHAUTH_NAME = "PassthroughAuth";
        static readonly string SSPIAUTH_NAME = "SSPIAuth";
        static readonly string LOCALE_NAME = "Locale";
        static readonly string FONTSMOOTHINGTYPE_NAME = "FontSmoothingType";

        /// <summary>
        /// This is persisted under the FontSmoothingType key, but it is not compared in Equals,
        /// hashed, or printed by ToString, so two instances that differ only here are equal.
        /// </summary>
        public ClearTypeRemoting AllowClearTypeRemoting { get; set; }

        public AppDisplaySize AppDisplaySize { get; set; }

        public BandwidthProfile BandwidthProfile { get; set; }

        public ColorDepth ColorDepth { get; set; }

        public AudioQuality AudioQuality { get; set; }

        public KeyPassthroughOption KeyPassthroughOption { get; set; }

        /// <summary>
        /// For this and the other bool? preferences, null means not set: persist writes it as an
        /// empty string and recover turns an empty string back into null.
        /// </summary>
        public bool? PrinterEnabled { get; set; }

        public bool? SpecialFolderRedirectionEnabled { get; set; }

        public bool? COMPortEnabled { get; set; }

        public bool? VirtualCOMPortEnabled { get; set; }

        public bool? SmartCardAuth { get; set; }

        public bool? PassthroughAuth { get; set; }

        public bool? SSPIAuth { get; set; }

        /// <summary>
        /// persist writes this through CultureInfo.ToString, which gives the culture name such as
        /// "en-US", and recover reads it back through Utilities.CultureInfoUtilities.Parse.
        /// </summary>
        public CultureInfo PrefLocale { get; set; }

        public override bool Equals(object o)
        {
            // Casting to the AccessPrefs interface lets any implementation compare equal. Each
            // member goes through the static object.Equals, so two nulls match and a null never
            // matches a value.
            AccessPrefs other = o as AccessPrefs;
            return other != null
                && Equals(AppDisplaySize, other.AppDisplaySize)
                && Equals(PrefLocale, other.PrefLocale)
                && Equals(PrinterEnabled, other.PrinterEnabled)
                && Equals(SpecialFolderRedirectionEnabled, other.SpecialFolderRedirectionEnabled)
                && Equals(COMPortEnabled, other.COMPortEnabled)
                && Equals(VirtualCOMPortEnabled, other.VirtualCOMPortEnabled)
                && Equals(SmartCardAuth, other.SmartCardAuth)
                && Equals(PassthroughAuth, other.PassthroughAuth)
                && Equals(SSPIAuth, other.SSPIAuth)
                && Equals(BandwidthProfile, other.BandwidthProfile)
                && Equals(KeyPassthroughOption, other.KeyPassthroughOption)
                && Equals(ColorDepth, other.ColorDepth)
                && Equals(AudioQuality, other.AudioQuality);
        }

        public override int GetHashCode()
        {
            // XORs one term for each member that Equals compares, so equal instances hash alike. A
            // null member contributes a fixed constant. A set bool? contributes its bool hash (1
            // for true, 0 for false) shifted by its own amount, so PrinterEnabled = true adds 1 <<
            // 2 = 4 and false adds 0.
            return (AppDisplaySize == null ? 338412510 : AppDisplaySize.GetHashCode())
                ^ (BandwidthProfile == null ? 473687610 : BandwidthProfile.GetHashCode())
                ^ (PrinterEnabled.HasValue ? PrinterEnabled.GetHashCode() << 2 : 1002970514)
                ^ (COMPortEnabled.HasValue ? COMPortEnabled.GetHashCode() << 3 : 66116176)
                ^ (VirtualCOMPortEnabled.HasValue ? VirtualCOMPortEnabled.GetHashCode() << 4 : 542092289)
                ^ (KeyPassthroughOption == null ? 531420714 : KeyPassthroughOption.GetHashCode())
                ^ (ColorDepth == null ? 633111217 : ColorDepth.GetHashCode())
                ^ (AudioQuality == null ? 327178114 : AudioQuality.GetHashCode())
                ^ (SmartCardAuth.HasValue ? SmartCardAuth.GetHashCode() << 5 : 373018087)
                ^ (PassthroughAuth.HasValue ? PassthroughAuth.GetHashCode() << 6 : 760959949)
                ^ (SSPIAuth.HasValue ? SSPIAuth.GetHashCode() << 7 : 3851079)
                ^ ((PrefLocale == null) ? 196743732 : PrefLocale.GetHashCode() << 8)
                ^ ((SpecialFolderRedirectionEnabled.HasValue) ? SpecialFolderRedirectionEnabled.GetHashCode() << 9 : 1215127184);
        }       

        /// <summary>
        /// Convert this object to a string describing the preferences.
        /// </summary>
        /// <returns>A string containing the preferences.</returns>
        public override string ToString()
        {
            // Null references and unset bool? values concatenate as empty text, so an unset
            // printer preference shows as "Printer: " with nothing after it.
            return "App Display Size: " +
                   AppDisplaySize +
                   "\nPrinter: " +
                   PrinterEnabled +
                   "\nSpecial Folder Redirection: " +
                   SpecialFolderRedirectionEnabled +
                   "\nCOM Port: " +
                   COMPortEnabled +
                   "\nVirtual COM Port: " +
                   VirtualCOMPortEnabled +
                   "\nKey Passthrough: " +
                   KeyPassthroughOption +
                   "\nBandwidth Profile: " +
                   BandwidthProfile +
                   "\nColor Depth: " +
                   ColorDepth +
                   "\nAudio Quality: " +
                   AudioQuality +
                   "\nSmartCard Auth: " +
                   SmartCardAuth +
                   "\nPassthrough Auth: " +
                   PassthroughAuth +
                   "\nSSPI Auth: " +
                   SSPIAuth +
                   "\nLocale: " +
                   PrefLocale +
                   "\n";
        }

        /// <summary>
        /// Overwrites any entries already under the fourteen keys and leaves other keys in dest
        /// alone. Every value stored is a string, which is what GetStringOrNull in recover expects.
        /// </summary>
        public void persist(Dictionary<string, object> dest)
        {
            dest[DISPLAYSIZE_NAME] = ToStringOrEmpty(AppDisplaySize);
            dest[PRINTERMAPPING_NAME] = ToStringOrEmpty(PrinterEnabled);
            dest[SPECIALFOLDERREDIRECTION_NAME] = ToStringOrEmpty(SpecialFolderRedirectionEnabled);
            dest[COMPORTMAPPING_NAME] = ToStringOrEmpty(COMPortEnabled);
            dest[VIRTUALCOMPORT_NAME] = ToStringOrEmpty(VirtualCOMPortEnabled);
            dest[KEYPASSTHROUGH_NAME] = ToStringOrEmpty(KeyPassthroughOption);
            dest[BANDWIDTH_NAME] = ToStringOrEmpty(BandwidthProfile);
            dest[COLORDEPTH_NAME] = ToStringOrEmpty(ColorDepth);
            dest[AUDIOQUALITY_NAME] = ToStringOrEmpty(AudioQuality);
            dest[SMARTCARDAUTH_NAME] = ToStringOrEmpty(SmartCardAuth);
            dest[PASSTHROUGHAUTH_NAME] = ToStringOrEmpty(PassthroughAuth);
            dest[SSPIAUTH_NAME] = ToStringOrEmpty(SSPIAuth);
            dest[LOCALE_NAME] = ToStringOrEmpty(PrefLocale);
            dest[FONTSMOOTHINGTYPE_NAME] = ToStringOrEmpty(AllowClearTypeRemoting);
        }
        
        static private string GetStringOrNull(Dictionary<string, object> dict, string key)
        {
            // The as cast turns a value of any non-string type into null, which recover then
            // rejects like a missing key.
            return dict.GetOrDefault(key) as string;
        }

        static private string ToStringOrEmpty<T>(T value)
        {
             // The null check covers both null references and unset Nullable values, so either one
             // becomes string.Empty.
             return value != null ? value.ToString() : string.Empty;
        }

        public bool recover(Dictionary<string, object> src)
        {
            string str = null;

            str = GetStringOrNull(src, DISPLAYSIZE_NAME);
            AppDisplaySize ads = AppDisplaySize.fromString(str);
            // An empty string is accepted whatever fromString returns, which restores an unset
            // preference. Non-empty text for which fromString returns null makes the whole recover
            // return false.
            if (str == null || (ads == null && str.Length > 0))
            {
                return false;
            }

            str = GetStringOrNull(src, PRINTERMAPPING_NAME);
            // The boolean keys are only checked for presence. "" becomes null and "True" or
            // "false" parse normally, but other non-empty text makes bool.Parse throw
            // FormatException out of recover instead of returning false.
            bool? pm = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, SPECIALFOLDERREDIRECTION_NAME);
            bool? sfr = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, COMPORTMAPPING_NAME);
            bool? com = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, VIRTUALCOMPORT_NAME);
            bool? vcom = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, KEYPASSTHROUGH_NAME);
            KeyPassthroughOption kpo = KeyPassthroughOption.fromString(str);
            if (str == null || (kpo == null && str.Length > 0))
            {
                return false;
            }

            str = GetStringOrNull(src, BANDWIDTH_NAME);
            BandwidthProfile bp = BandwidthProfile.fromString(str);
            if (str == null || (bp == null && str.Length > 0))
            {
                return false;
            }

            str = GetStringOrNull(src, COLORDEPTH_NAME);
            ColorDepth cd = ColorDepth.fromString(str);
            if (str == null || (cd == null && str.Length > 0))
            {
                return false;
            }

            str = GetStringOrNull(src, AUDIOQUALITY_NAME);
            AudioQuality aqual = AudioQuality.fromString(str);
            if (str == null || (aqual == null && str.Length > 0))
            {
                return false;
            }

            str = GetStringOrNull(src, SMARTCARDAUTH_NAME);
            bool? smartcard = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, PASSTHROUGHAUTH_NAME);
            bool? passthrough = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, SSPIAUTH_NAME);
            bool? sspi = booleanValue(str);
            if (str == null)
            {
                return false;
            }

            str = GetStringOrNull(src, LOCALE_NAME);
            // The locale follows the same rule: empty text is accepted, and a non-empty name for
            // which Parse returns null rejects the dictionary.
            CultureInfo locale = Utilities.CultureInfoUtilities.Parse(str);
            if (str == null || (locale == null && str.Length > 0))
            {
                return false;
            }

            // FontSmoothingType is required like the others, so a dictionary written without that
            // key does not recover.
            str = GetStringOrNull(src, FONTSMOOTHINGTYPE_NAME);
            ClearTypeRemoting fontsmoothingtype = ClearTypeRemoting.fromString(str);
            if (str == null || (fontsmoothingtype == null && str.Length > 0))
            {
                return false;
            }

            // Properties are assigned only here, after every key has passed, which keeps recover
            // all-or-nothing.
            AppDisplaySize = ads;
            PrinterEnabled = pm;
            SpecialFolderRedirectionEnabled = sfr;
            COMPortEnabled = com;
            VirtualCOMPortEnabled = vcom;
            KeyPassthroughOption = kpo;
            BandwidthProfile = bp;
            ColorDepth = cd;
            AudioQuality = aqual;
            SmartCardAuth = smartcard;
            PassthroughAuth = passthrough;
            SSPIAuth = sspi;
            PrefLocale = locale;
            AllowClearTypeRemoting = fontsmoothingtype;
            return true;
        }        

        private static bool? booleanValue(string str)
        {
            // bool.Parse ignores case and surrounding whitespace, so " TRUE " yields true. Both
            // null and "" yield null.
            return (!string.IsNullOrEmpty(str)) ? new bool?(bool.Parse(str)) : null;
        }

    }
}

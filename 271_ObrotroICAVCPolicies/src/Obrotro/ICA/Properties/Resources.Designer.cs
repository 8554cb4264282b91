namespace Obrotro.ICA.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.ICA.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AllowAudioRedirection_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowAudioRedirection_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowAudioRedirection_Explanation {
            get {
                return ResourceManager.GetString("AllowAudioRedirection_Explanation", resourceCulture);
            }
        }
        public static string AllowAudioRedirection_Name {
            get {
                return ResourceManager.GetString("AllowAudioRedirection_Name", resourceCulture);
            }
        }
        public static string AllowAudioRedirection_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowAudioRedirection_ProhibitedDescription", resourceCulture);
            }
        }
        public static string AllowClipboardRedir_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowClipboardRedir_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowClipboardRedir_Explanation {
            get {
                return ResourceManager.GetString("AllowClipboardRedir_Explanation", resourceCulture);
            }
        }
        public static string AllowClipboardRedir_Name {
            get {
                return ResourceManager.GetString("AllowClipboardRedir_Name", resourceCulture);
            }
        }
        public static string AllowClipboardRedir_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowClipboardRedir_ProhibitedDescription", resourceCulture);
            }
        }
        public static string AllowComPortRedirection_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowComPortRedirection_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowComPortRedirection_Explanation {
            get {
                return ResourceManager.GetString("AllowComPortRedirection_Explanation", resourceCulture);
            }
        }
        public static string AllowComPortRedirection_Name {
            get {
                return ResourceManager.GetString("AllowComPortRedirection_Name", resourceCulture);
            }
        }
        public static string AllowComPortRedirection_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowComPortRedirection_ProhibitedDescription", resourceCulture);
            }
        }
        public static string AllowDriveRedir_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowDriveRedir_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowDriveRedir_Explanation {
            get {
                return ResourceManager.GetString("AllowDriveRedir_Explanation", resourceCulture);
            }
        }
        public static string AllowDriveRedir_Name {
            get {
                return ResourceManager.GetString("AllowDriveRedir_Name", resourceCulture);
            }
        }
        public static string AllowDriveRedir_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowDriveRedir_ProhibitedDescription", resourceCulture);
            }
        }
        public static string AllowLptPortRedirection_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowLptPortRedirection_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowLptPortRedirection_Explanation {
            get {
                return ResourceManager.GetString("AllowLptPortRedirection_Explanation", resourceCulture);
            }
        }
        public static string AllowLptPortRedirection_Name {
            get {
                return ResourceManager.GetString("AllowLptPortRedirection_Name", resourceCulture);
            }
        }
        public static string AllowLptPortRedirection_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowLptPortRedirection_ProhibitedDescription", resourceCulture);
            }
        }
        public static string AllowPNPRedirection_Explanation {
            get {
                return ResourceManager.GetString("AllowPNPRedirection_Explanation", resourceCulture);
            }
        }
        public static string AllowPNPRedirection_Name {
            get {
                return ResourceManager.GetString("AllowPNPRedirection_Name", resourceCulture);
            }
        }
        public static string AllowPrinterRedir_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowPrinterRedir_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowPrinterRedir_Explanation {
            get {
                return ResourceManager.GetString("AllowPrinterRedir_Explanation", resourceCulture);
            }
        }
        public static string AllowPrinterRedir_Name {
            get {
                return ResourceManager.GetString("AllowPrinterRedir_Name", resourceCulture);
            }
        }
        public static string AllowPrinterRedir_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowPrinterRedir_ProhibitedDescription", resourceCulture);
            }
        }
        public static string AllowUSBSupport_AllowedDescription {
            get {
                return ResourceManager.GetString("AllowUSBSupport_AllowedDescription", resourceCulture);
            }
        }
        public static string AllowUSBSupport_Explanation {
            get {
                return ResourceManager.GetString("AllowUSBSupport_Explanation", resourceCulture);
            }
        }
        public static string AllowUSBSupport_Name {
            get {
                return ResourceManager.GetString("AllowUSBSupport_Name", resourceCulture);
            }
        }
        public static string AllowUSBSupport_ProhibitedDescription {
            get {
                return ResourceManager.GetString("AllowUSBSupport_ProhibitedDescription", resourceCulture);
            }
        }
        public static string Category_Audio {
            get {
                return ResourceManager.GetString("Category_Audio", resourceCulture);
            }
        }
        public static string Category_Bandwidth {
            get {
                return ResourceManager.GetString("Category_Bandwidth", resourceCulture);
            }
        }
        public static string Category_FileRedirection {
            get {
                return ResourceManager.GetString("Category_FileRedirection", resourceCulture);
            }
        }
        public static string Category_ICA {
            get {
                return ResourceManager.GetString("Category_ICA", resourceCulture);
            }
        }
        public static string Category_Ports {
            get {
                return ResourceManager.GetString("Category_Ports", resourceCulture);
            }
        }
        public static string Category_Printing {
            get {
                return ResourceManager.GetString("Category_Printing", resourceCulture);
            }
        }
        public static string Category_USBDevices {
            get {
                return ResourceManager.GetString("Category_USBDevices", resourceCulture);
            }
        }
        public static string IcaRoundTripCheckPeriod_ValidationMessage {
            get {
                return ResourceManager.GetString("IcaRoundTripCheckPeriod_ValidationMessage", resourceCulture);
            }
        }
        public static string LimitAudioBw_Explanation {
            get {
                return ResourceManager.GetString("LimitAudioBw_Explanation", resourceCulture);
            }
        }
        public static string LimitAudioBw_Name {
            get {
                return ResourceManager.GetString("LimitAudioBw_Name", resourceCulture);
            }
        }
        public static string LimitAudioBw_Units {
            get {
                return ResourceManager.GetString("LimitAudioBw_Units", resourceCulture);
            }
        }
        public static string LimitAudioBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitAudioBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitAudioBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitAudioBwPercent_Name", resourceCulture);
            }
        }
        public static string LimitCdmBw_Explanation {
            get {
                return ResourceManager.GetString("LimitCdmBw_Explanation", resourceCulture);
            }
        }
        public static string LimitCdmBw_Name {
            get {
                return ResourceManager.GetString("LimitCdmBw_Name", resourceCulture);
            }
        }
        public static string LimitCdmBw_Units {
            get {
                return ResourceManager.GetString("LimitCdmBw_Units", resourceCulture);
            }
        }
        public static string LimitCdmBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitCdmBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitCdmBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitCdmBwPercent_Name", resourceCulture);
            }
        }
        public static string LimitClipbdBW_Explanation {
            get {
                return ResourceManager.GetString("LimitClipbdBW_Explanation", resourceCulture);
            }
        }
        public static string LimitClipbdBW_Name {
            get {
                return ResourceManager.GetString("LimitClipbdBW_Name", resourceCulture);
            }
        }
        public static string LimitClipbdBW_Units {
            get {
                return ResourceManager.GetString("LimitClipbdBW_Units", resourceCulture);
            }
        }
        public static string LimitClipbdBWPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitClipbdBWPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitClipbdBWPercent_Name {
            get {
                return ResourceManager.GetString("LimitClipbdBWPercent_Name", resourceCulture);
            }
        }
        public static string LimitComBw_Explanation {
            get {
                return ResourceManager.GetString("LimitComBw_Explanation", resourceCulture);
            }
        }
        public static string LimitComBw_Name {
            get {
                return ResourceManager.GetString("LimitComBw_Name", resourceCulture);
            }
        }
        public static string LimitComBw_Units {
            get {
                return ResourceManager.GetString("LimitComBw_Units", resourceCulture);
            }
        }
        public static string LimitComBWPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitComBWPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitComBWPercent_Name {
            get {
                return ResourceManager.GetString("LimitComBWPercent_Name", resourceCulture);
            }
        }
        public static string LimitLptBw_Explanation {
            get {
                return ResourceManager.GetString("LimitLptBw_Explanation", resourceCulture);
            }
        }
        public static string LimitLptBw_Name {
            get {
                return ResourceManager.GetString("LimitLptBw_Name", resourceCulture);
            }
        }
        public static string LimitLptBw_Units {
            get {
                return ResourceManager.GetString("LimitLptBw_Units", resourceCulture);
            }
        }
        public static string LimitLptBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitLptBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitLptBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitLptBwPercent_Name", resourceCulture);
            }
        }
        public static string LimitOverallBw_Explanation {
            get {
                return ResourceManager.GetString("LimitOverallBw_Explanation", resourceCulture);
            }
        }
        public static string LimitOverallBw_Name {
            get {
                return ResourceManager.GetString("LimitOverallBw_Name", resourceCulture);
            }
        }
        public static string LimitOverallBw_Units {
            get {
                return ResourceManager.GetString("LimitOverallBw_Units", resourceCulture);
            }
        }
        public static string LimitPrinterBw_Explanation {
            get {
                return ResourceManager.GetString("LimitPrinterBw_Explanation", resourceCulture);
            }
        }
        public static string LimitPrinterBw_Name {
            get {
                return ResourceManager.GetString("LimitPrinterBw_Name", resourceCulture);
            }
        }
        public static string LimitPrinterBw_Units {
            get {
                return ResourceManager.GetString("LimitPrinterBw_Units", resourceCulture);
            }
        }
        public static string LimitPrinterBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitPrinterBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitPrinterBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitPrinterBwPercent_Name", resourceCulture);
            }
        }
        public static string LimitRAVEBw_Explanation {
            get {
                return ResourceManager.GetString("LimitRAVEBw_Explanation", resourceCulture);
            }
        }
        public static string LimitRAVEBw_Name {
            get {
                return ResourceManager.GetString("LimitRAVEBw_Name", resourceCulture);
            }
        }
        public static string LimitRAVEBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitRAVEBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitRAVEBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitRAVEBwPercent_Name", resourceCulture);
            }
        }
        public static string LimitTwainBw_Explanation {
            get {
                return ResourceManager.GetString("LimitTwainBw_Explanation", resourceCulture);
            }
        }
        public static string LimitTwainBw_Name {
            get {
                return ResourceManager.GetString("LimitTwainBw_Name", resourceCulture);
            }
        }
        public static string LimitTwainBw_Units {
            get {
                return ResourceManager.GetString("LimitTwainBw_Units", resourceCulture);
            }
        }
        public static string LimitTwainBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitTwainBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitTwainBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitTwainBwPercent_Name", resourceCulture);
            }
        }
        public static string LimitUSBBw_Explanation {
            get {
                return ResourceManager.GetString("LimitUSBBw_Explanation", resourceCulture);
            }
        }
        public static string LimitUSBBw_Name {
            get {
                return ResourceManager.GetString("LimitUSBBw_Name", resourceCulture);
            }
        }
        public static string LimitUSBBwPercent_Explanation {
            get {
                return ResourceManager.GetString("LimitUSBBwPercent_Explanation", resourceCulture);
            }
        }
        public static string LimitUSBBwPercent_Name {
            get {
                return ResourceManager.GetString("LimitUSBBwPercent_Name", resourceCulture);
            }
        }
        public static string NegativeValues_ValidationMessage {
            get {
                return ResourceManager.GetString("NegativeValues_ValidationMessage", resourceCulture);
            }
        }
        public static string Percentage_ValidationMessage {
            get {
                return ResourceManager.GetString("Percentage_ValidationMessage", resourceCulture);
            }
        }
        public static string USBDeviceRules_Explanation {
            get {
                return ResourceManager.GetString("USBDeviceRules_Explanation", resourceCulture);
            }
        }
        public static string USBDeviceRules_Name {
            get {
                return ResourceManager.GetString("USBDeviceRules_Name", resourceCulture);
            }
        }
    }
}

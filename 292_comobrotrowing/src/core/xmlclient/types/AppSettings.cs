using System;
using System.Collections.Generic;

using com.obrotro.wing.types;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.types {
	/// <summary> Application settings for an application.
	/// 
	/// There is one AppSettings object per set of application settings.  It includes basic settings,
	/// advanced settings or both.  The advanced and basic configuration selected for an
	/// application is computed on demand and is not determined by the settings in an AppSettings
	/// object. Therefore, although several fields are basic settings or advanced settings,
	/// they may both be present.
	/// 
	/// We are maintaining a mask of valid settings currently and when multiple objects of these type are merged only fields with
	/// valid setting are copied.
	/// </summary>
	public class AppSettings {
		/// <summary>
		/// Bit flags, so a set of accepted depths can be combined; validateColorDepth accepts only
		/// these single values.
		/// </summary>
		public const int COLOR_DEPTH_16_COLORS = 1;
		public const int COLOR_DEPTH_256_COLORS = 2;
		public const int COLOR_DEPTH_HIGH_COLOR = 4;
		public const int COLOR_DEPTH_TRUE_COLOR = 8;

		/// <summary>
		/// One bit per setting; a setter marks its bit so overlaySettings copies only settings that
		/// were explicitly given.
		/// </summary>
		private static readonly int VALID_WINDOW_TYPE = 1 << 0;
		private static readonly int VALID_COLOR_DEPTH = 1 << 1;
		private static readonly int VALID_SOUND = 1 << 2;
		
		private static readonly int VALID_VIDEO = 1 << 3;
		private static readonly int VALID_ENCRYPTION = 1 << 4;
		private static readonly int VALID_DESKTOP = 1 << 5;
		private static readonly int VALID_STARTMENU = 1 << 6;
		private static readonly int VALID_FOLDER = 1 << 7;
		
		private static readonly int VALID_PERCENT = 1 << 8;
		private static readonly int VALID_PIXELS = 1 << 9;
		private static readonly int VALID_PUBLISHER = 1 << 10;
		private static readonly int VALID_SSLENABLED = 1 << 11;
		private static readonly int VALID_STARTMENUPATH = 1 << 12;
		
		private static readonly int VALID_STARTMENUROOT = 1 << 13;
		private static readonly int VALID_ICON = 1 << 14;
		private static readonly int VALID_REMOTEACCESSENABLED = 1 << 15;
		private static readonly int VALID_RADEINITIALAPP = 1 << 16;
		private static readonly int VALID_RADEEXTRACMDLINE = 1 << 17;
		
		private static readonly int VALID_RADERUNSAFERLEVEL = 1 << 18;
		private static readonly int VALID_ICON_DATA = 1 << 19;
		private static readonly int VALID_FULL_ICON_HASH = 1 << 20;
		private static readonly int VALID_DESKTOP_ASSIGNMENT_TYPE = 1 << 21;
		private static readonly int VALID_DESKTOP_HOST_NAME = 1 << 22;
		
		private static readonly int VALID_DESCRIPTION = 1 << 23;
		private static readonly int VALID_FULL_ICON_DATA = 1 << 24;
		private static readonly int VALID_HAS_CLIENT_HOSTED_APPS = 1 << 25;
		private static readonly int VALID_USE_RTWIMODE = 1 << 26;
		/// <summary>
		/// Bit 27 is the highest in use; an int holds 31 such flags before the sign bit.
		/// </summary>
		private static readonly int VALID_USE_CONNECTION_BAR = 1 << 27;

		/// <summary>
		/// MASK.
		/// </summary>
		private int validSettingsMask = 0;

		/// <summary> The String window type, one of the supported window types</summary>
		private String windowType;

		/// <summary> The int window scale, the percentage of the window on screen to use.</summary>
		private int windowScale;

		/// <summary> The int color depth in bits.</summary>
		private int colorDepth = 0;

		/// <summary> The String sound type: none or basic.</summary>
		private String soundType;

		/// <summary> Setting for VideoType String</summary>
		private String videoType;

		/// <summary> Setting for EncryptionLevel string</summary>
		private String encryptionLevel;

		/// <summary> The folder in which an application should be placed in the start menu, if any
		/// The string is of the form:
		/// FOLDER=(null|foldername)[/foldername...]
		/// </summary>
		private String folder;

		/// <summary> The String publisher name for the application</summary>
		private string publisherName;

		/// <summary> The boolean SSLEnabled setting</summary>
		private bool sslEnabled;

		/// <summary> Setting for RemoteAccessEnabled</summary>
		private bool remoteAccessEnabled = false;

		/// <summary> The String description of the application</summary>
		private String description;

		/// <summary> Boolean value indicating whether the application should appear
		/// on the user's desktop.
		/// </summary>
		private bool placeOnDesktop = false;

		/// <summary> Boolean value indicating whether the application should appear
		/// on the menu
		/// </summary>
		private bool placeInStartMenu = false;

		/// <summary> The String path in which an application should appear</summary>
		private String startMenuPath;

		/// <summary> The String start menu root</summary>
		private String startMenuRoot;

		/// <summary>
		/// The icon to use (typically 32x32)
		/// The icon data is stored in two parts: Icon & Icon Data.</summary>
		private com.obrotro.wing.Icon icon;

		/// <summary>
		/// The icon data to use (typically 32x32)
		/// The icon data is stored in two parts: Icon & Icon Data.
		/// </summary>
		private List<com.obrotro.wing.Icon> iconData;

		/// <summary>
		/// This is containing entire icon data of AppLibIcon.
		/// AppLibIcon object has this data in base64 encoded format.
		/// This class will contain data in base64 decoded format.
		/// </summary>
		private IcoData fullIconData;

		/// <summary>
		/// New icon hash which is containing entire icon data.
		/// This is containing actual hash value of entire icon data.
		/// </summary>
		private String fullIconHash;

		/// <summary> The initial app for RADE sessions</summary>
		private String radeInitialApp;

		/// <summary> Extra command line args for RADE sessions</summary>
		private String radeExtraCmdLine;

		/// <summary> Safer protection level for RADE sessions</summary>
		private String radeRunSaferLevel;

		private String desktopAssignmentType;

		private String desktopHostName;

		/// <summary> true: Enabled
		/// false: Disable
		/// null: Launch transaction did not contain this attribute.
		/// This need to be Nullable, For incremental launch transaction it should not override the settings from default profile unless launch provides this attribute.
		/// </summary>
		private bool? hasClientHostedApps = null;

		/// <summary> true: Enabled
		/// false: Disable
		/// null: Launch transaction did not contain this attribute.
		/// This need to be Nullable, For incremental launch transaction it should not override the settings from default profile unless launch provides this attribute.
		/// </summary>
		private Nullable<bool> useRTWIMode = null;

		/// <summary> true: Enabled
		/// false: Disable
		/// null: Launch transaction did not contain this attribute.
		/// This need to be Nullable, For incremental launch transaction it should not override the settings from default profile unless launch provides this attribute.
		/// </summary>
		private Nullable<bool> useConnectionBar = null;

		/// <summary> Gets the window type, using the WindOw Type constants from IcaClientConstant
		/// 
		/// </summary>
		/// <returns> The window type constant.</returns>
		
		public String WindowType {
			get { return windowType; }
			set {
				this.windowType = value;
				setValid(VALID_WINDOW_TYPE);
			}
		}

		/// <summary> Gets the Height of the Window large apps</summary>
		public int WindowHeight {
			get;
			private set;
		}

		/// <summary> Gets the Width of the Window</summary>
		public int WindowWidth {
			get;
			private set;
		}

		/// <summary>
		/// Ignored unless both sizes are positive; in that case the pixel flag stays unset and a
		/// later overlay keeps the earlier size.
		/// </summary>
		public void setWindowPixels(int windowWidth, int windowHeight) {
			if (windowWidth > 0 && windowWidth < Int32.MaxValue && windowHeight > 0 && windowHeight < Int32.MaxValue) {
				this.WindowHeight = windowHeight;
				this.WindowWidth = windowWidth;
				setValid(VALID_PIXELS);
			}
		}

		/// <summary> Gets the window percentage of the window size, if the window
		/// type is percent.
		/// 
		/// </summary>
		/// <returns> The percentage. </returns>

		public int WindowPercentage {
			get {
				// Case-sensitive compare: a window type of "Percent" makes this return 0 even
				// though validateWindowType accepts that spelling.
				if (windowType == "percent") {
					return windowScale;
				}
				else {
					return 0;
				}
			}
			set {
				windowScale = value;
				setValid(VALID_PERCENT);
			}
		}

		/// <summary> true: Enabled
		/// false: Disable
		/// null: Launch transaction did not contain this attribute.
		/// This need to be Nullable, For incremental launch transaction it should not override the settings from default profile unless launch provides this attribute.
		/// </summary>
		
		public Nullable<bool> HasClientHostedApps {
			get { return hasClientHostedApps; }
			set {
				this.hasClientHostedApps = value;
				setValid(VALID_HAS_CLIENT_HOSTED_APPS);
			}
		}

		/// <summary> true: Enabled
		/// false: Disable
		/// null: Launch transaction did not contain this attribute.
		/// This need to be Nullable, For incremental launch transaction it should not override the settings from default profile unless launch provides this attribute.
		/// </summary>
		
		public Nullable<bool> UseRTWIMode {
			get { return useRTWIMode; }
			set {
				this.useRTWIMode = value;
				setValid(VALID_USE_RTWIMODE);
			}
		}

		/// <summary> true: Enabled
		/// false: Disable
		/// null: Launch transaction did not contain this attribute.
		/// This need to be Nullable, For incremental launch transaction it should not override the settings from default profile unless launch provides this attribute.
		/// </summary>
		
		public Nullable<bool> UseConnectionBar {
			get { return useConnectionBar; }
			set {
				this.useConnectionBar = value;
				setValid(VALID_USE_CONNECTION_BAR);
			}
		}

		/// <summary> Gets the color depth for the application, one of the ColorDepth
		///  Constants from IcaClientConstants
		/// 
		/// </summary>
		/// <returns> The int color depth in bits. </returns>
		/// <summary> Sets the color depth.</summary>
		public int ColorDepth {
			set {
				// Negative depths are ignored and the flag is not set, so an overlay keeps the
				// previous depth.
				if (value >= 0) {
					this.colorDepth = value;
					setValid(VALID_COLOR_DEPTH);
				}
			}

			get { return colorDepth; }
		}

		/// <summary> Gets the application publisher name</summary>
		/// <returns> The String publisher name</returns>
		/// <summary> Sets the application publisher name</summary>

		public String PublisherName {
			get { return publisherName; }
			set {
				setValid(VALID_PUBLISHER);
				publisherName = value;
			}
		}


		/// <summary> Gets the sslEnabled boolean for the application</summary>
		/// <returns> The sslEnabled boolean</returns>
		/// <summary> Sets the sslEnable boolean</summary>


		public bool SSLEnabled {
			get { return sslEnabled; }
			set {
				setValid(VALID_SSLENABLED);
				sslEnabled = value;
			}
		}

		/// <summary> Gets the remoteAccessEnables boolean for the application</summary>
		/// <returns> The remoteAccessEnables boolean</returns>
		/// <summary> Sets the remoteAccessEnabled boolean</summary>

		public bool RemoteAccessEnabled {
			get { return remoteAccessEnabled; }
			set {
				setValid(VALID_REMOTEACCESSENABLED);
				remoteAccessEnabled = value;
			}
		}

		/// <summary>
		/// Only ever sets bits; once valid, a setting stays valid for the life of the object.
		/// </summary>
		private void setValid(int validFlags) {
			validSettingsMask = validSettingsMask | validFlags;
		}

		/// <summary> Gets the sound type for the application</summary>
		/// <returns> The String sound type</returns>
		/// <summary> Sets the sound setting</summary>

		public string SoundType {
			get { return soundType; }
			set {
				// Null is ignored here, so overlaying a null sound type leaves the earlier value,
				// though the flag was set in the source.
				if (value != null) {
					setValid(VALID_SOUND);
					this.soundType = value;
				}
			}
		}

		/// <summary> Gets the encryption level of the application</summary>
		/// <returns> The encryption level </returns>
		/// <summary> Sets the encryption level of the application</summary>

		public String EncryptionLevel {
			get { return encryptionLevel; }
			set {
				if (value != null) {
					setValid(VALID_ENCRYPTION);
					encryptionLevel = value;
				}
			}
		}

		/// <summary> Gets the video type of the application</summary>
		/// <returns> The video type </returns>
		/// <summary> Sets the video type of the application:( LOCAL or SERVER)</summary>

		public String VideoType {
			get { return videoType; }
			set {
				if (value != null) {
					setValid(VALID_VIDEO);
					this.videoType = value;
				}
			}
		}

		/// <summary> Tells whether the app should be displayed in the start menu</summary>
		/// <returns> true if the app should be present in the start menu, false otherwise</returns>
		/// <summary> Sets whether the app should be displayed in the start menu</summary>

		public bool Startmenu {
			get { return placeInStartMenu; }
			set {
				setValid(VALID_STARTMENU);
				placeInStartMenu = value;
			}
		}

		/// <summary> Gets the foldername of the shortcut to create in the start menu
		/// <returns>{null|value}
		/// </returns>
		/// <summary> Sets the folder of the shortcut to create in the start menu</summary>
		public String StartmenuPath {
			get { return startMenuPath; }
			set {
				setValid(VALID_STARTMENUPATH);
				startMenuPath = value;
			}
		}

		/// <summary> Gets the startmenu root folder
		/// <returns><user></returns>
		/// <summary> Sets the startMenuRoot folder</summary>
		public String StartmenuRoot {
			get { return startMenuRoot; }
			set {
				setValid(VALID_STARTMENUROOT);
				startMenuRoot = value;
			}
		}

		/// <summary> Gets the initial RADE app</summary>
		/// <returns> The initial RADE app</returns>
		public String RadeInitialApp {
			get { return radeInitialApp; }
			set {
				setValid(VALID_RADEINITIALAPP);
				radeInitialApp = value;
			}
		}

		/// <summary> Gets the RADE extra command line args</summary>
		/// <returns> radeExtraCmdLine</returns>
		public String RadeExtraCmdLine {
			get { return radeExtraCmdLine; }
			set {
				setValid(VALID_RADEEXTRACMDLINE);
				radeExtraCmdLine = value;
			}
		}

		/// <summary> Gets the RADE Safer protection level</summary>
		/// <returns> radeRunSaferLevel
		/// </returns>
		public String RadeRunSaferLevel {
			get { return radeRunSaferLevel; }
			set {
				setValid(VALID_RADERUNSAFERLEVEL);
				radeRunSaferLevel = value;
			}
		}

		/// <summary> Tells whether the app should be placed on the desktop</summary>
		/// <returns> true if the app should be placed on the desktop
		/// </returns>
		/// <summary> Sets whether the app should be placed on the desktop</summary>
		public bool Desktop {
			get { return placeOnDesktop; }
			set {
				setValid(VALID_DESKTOP);
				placeOnDesktop = value;
			}
		}

		/// <summary> Gets the folder in which a shortcut should be created in the start menu</summary>
		/// <returns> The String folder name.</returns>
		/// <summary> Sets the folder path</summary>
		public String Folder {
			get { return folder; }
			set {
				setValid(VALID_FOLDER);
				folder = value;
			}
		}

		/// <summary> Gets the application description</summary>
		/// <returns> The String application description</returns>
		/// <summary> Sets the String description of the application</summary>

		public String Description {
			get {
				// A null description reads as an empty string, so overlaying copies "" rather than
				// null.
				if (!String.IsNullOrEmpty(description)) {
					return description;
				}
				return "";
			}
			set {
				setValid(VALID_DESCRIPTION);
				description = value;
			}
		}

		/// <summary> Gets the icon to use for the application, if any.</summary>
		/// <returns> The icon or null if none has been set.</returns>
		/// <summary> Sets the icon file to use</summary>

		public com.obrotro.wing.Icon Icon {
			get { return icon; }
			set {
				setValid(VALID_ICON);
				icon = value;
			}
		}

		/// <summary>
		/// Gets or sets the icon data (small size, typically 32x32) to use for the application for AppLibrary support.
		/// </summary>
		/// <returns></returns>
		public List<com.obrotro.wing.Icon> IconData {
			get { return this.iconData; }
			set {
				setValid(VALID_ICON_DATA);
				iconData = value;
			}
		}

		/// <summary>
		/// Gets or sets entire icon hash value for the icon data used for AppLibrary.
		/// </summary>
		/// <returns></returns>
		public String FullIconHash {
			get { return this.fullIconHash; }
			set {
				this.setValid(VALID_FULL_ICON_HASH);
				this.fullIconHash = value;
			}
		}

		/// <summary>
		/// Gets or sets entire icon data used for AppLibrary.
		/// </summary>
		/// <returns></returns>
		public IcoData FullIconData {
			get { return this.fullIconData; }
			set {
				setValid(VALID_FULL_ICON_DATA);
				fullIconData = value;
			}
		}

		public String DesktopAssignmentType {
			get { return this.desktopAssignmentType; }
			set {
				setValid(VALID_DESKTOP_ASSIGNMENT_TYPE);
				this.desktopAssignmentType = value;
			}
		}

		public String DesktopHostName {
			get { return this.desktopHostName; }
			set {
				setValid(VALID_DESKTOP_HOST_NAME);
				this.desktopHostName = value;
			}
		}

		internal int getValidMask() {
			return validSettingsMask;
		}

		/// <summary> Overlay the second object over the first one</summary>
		/// <param name="newSettings">The new AppSettings object settings</param>
		public void overlaySettings(AppSettings newSettings) {

			int validSettings = newSettings.getValidMask();

			if ((validSettings & VALID_WINDOW_TYPE) != 0) {
				WindowType = newSettings.WindowType;
			}
			if ((validSettings & VALID_PERCENT) != 0) {
				// Copies the stored scale directly, since the getter returns 0 unless the source
				// window type is exactly "percent".
				WindowPercentage = newSettings.windowScale;
			}
			if ((validSettings & VALID_PIXELS) != 0) {
				// Goes through setWindowPixels, so a source with non-positive sizes leaves this
				// object's sizes unchanged.
				setWindowPixels(newSettings.WindowWidth, newSettings.WindowHeight);
			}

			if ((validSettings & VALID_COLOR_DEPTH) != 0) {
				ColorDepth = newSettings.ColorDepth;
			}
			if ((validSettings & VALID_SOUND) != 0) {
				SoundType = newSettings.SoundType;
			}
			if ((validSettings & VALID_VIDEO) != 0) {
				VideoType = newSettings.VideoType;
			}

			if ((validSettings & VALID_ENCRYPTION) != 0) {
				EncryptionLevel = newSettings.EncryptionLevel;
			}
			if ((validSettings & VALID_FOLDER) != 0) {
				Folder = newSettings.Folder;
			}
			if ((validSettings & VALID_SSLENABLED) != 0) {
				SSLEnabled = newSettings.SSLEnabled;
			}

			if ((validSettings & VALID_REMOTEACCESSENABLED) != 0) {
				RemoteAccessEnabled = newSettings.RemoteAccessEnabled;
			}
			if ((validSettings & VALID_PUBLISHER) != 0) {
				PublisherName = newSettings.PublisherName;
			}
			if ((validSettings & VALID_DESCRIPTION) != 0) {
				Description = newSettings.Description;
			}
			if ((validSettings & VALID_ICON) != 0) {
				Icon = newSettings.Icon;
			}
			if ((validSettings & VALID_ICON_DATA) != 0) {
				this.IconData = newSettings.IconData;
			}

			if ((validSettings & VALID_FULL_ICON_HASH) != 0) {
				this.FullIconHash = newSettings.FullIconHash;
			}
			if ((validSettings & VALID_FULL_ICON_DATA) != 0) {
				this.FullIconData = newSettings.FullIconData;
			}

			if ((validSettings & VALID_STARTMENU) != 0) {
				Startmenu = newSettings.Startmenu;
			}
			if ((validSettings & VALID_STARTMENUPATH) != 0) {
				StartmenuPath = newSettings.StartmenuPath;
			}
			if ((validSettings & VALID_STARTMENUROOT) != 0) {
				StartmenuRoot = newSettings.StartmenuRoot;
			}
			if ((validSettings & VALID_DESKTOP) != 0) {
				Desktop = newSettings.Desktop;
			}

			if ((validSettings & VALID_RADEINITIALAPP) != 0) {
				RadeInitialApp = newSettings.RadeInitialApp;
			}
			if ((validSettings & VALID_RADEEXTRACMDLINE) != 0) {
				RadeExtraCmdLine = newSettings.RadeExtraCmdLine;
			}

			if ((validSettings & VALID_RADERUNSAFERLEVEL) != 0) {
				RadeRunSaferLevel = newSettings.RadeRunSaferLevel;
			}
			if ((validSettings & VALID_DESKTOP_ASSIGNMENT_TYPE) != 0) {
				DesktopAssignmentType = newSettings.DesktopAssignmentType;
			}
			if ((validSettings & VALID_DESKTOP_HOST_NAME) != 0) {
				DesktopHostName = newSettings.DesktopHostName;
			}
			if ((validSettings & VALID_HAS_CLIENT_HOSTED_APPS) != 0) {
				// The flag is copied even when the value is null, so an explicitly set null
				// overrides the earlier value.
				HasClientHostedApps = newSettings.HasClientHostedApps;
			}
			if ((validSettings & VALID_USE_RTWIMODE) != 0) {
				UseRTWIMode = newSettings.UseRTWIMode;
			}
			if ((validSettings & VALID_USE_CONNECTION_BAR) != 0) {
				UseConnectionBar = newSettings.UseConnectionBar;
			}
		}

		/// <summary> Validate and set the window type</summary>
		/// <param name="windowType">The new window type</param>
		public static bool validateWindowType(string windowType) {
			// Case-insensitive, unlike the "percent" compare in WindowPercentage.
			return Strings.EqualsIgnoreCase("fullscreen", windowType) ||
			       Strings.EqualsIgnoreCase("pixels", windowType) || Strings.EqualsIgnoreCase("seamless", windowType)
			       || Strings.EqualsIgnoreCase("percent", windowType);
		}

		/// <summary> validate the encryption level string</summary>
		/// <param name="encryptionLevelStr">The encryption level</param>
		public static bool validateEncryptionLevel(string encryptionLevelStr) {
			EncryptionLevel encryptionLevel =
				com.obrotro.wing.types.EncryptionLevel.fromString(encryptionLevelStr);
			return encryptionLevel != null;
		}

		/// <summary> validate the sound type</summary>
		/// <param name="soundType">The sound type</param>
		public static bool validateSoundType(string soundType) {
			return Strings.EqualsIgnoreCase("none", soundType) || Strings.EqualsIgnoreCase("basic", soundType);
		}

		/// <summary> validate the window color depth</summary>
		/// <param name="colorDepth">The colorDepth</param>
		public static new bool validateColorDepth(int colorDepth) {
			bool result = false;

			switch (colorDepth) {
				case COLOR_DEPTH_16_COLORS:
					result = true;
					break;
				case COLOR_DEPTH_256_COLORS:
					result = true;
					break;
				case COLOR_DEPTH_HIGH_COLOR:
					result = true;
					break;
				case COLOR_DEPTH_TRUE_COLOR:
					result = true;
					break;
				default:
					break;
			}
			return result;
		}

		/// <summary> validate the window height value.</summary>
		/// <param name="windowHeight">The Height</param>
		public static bool validateWindowHeight(int windowHeight) {
			return (windowHeight >= 1);
		}

		/// <summary> validate the window width value.</summary>
		/// <param name="windowWidth">The Width</param>
		public static bool validateWindowWidth(int windowWidth) {
			return (windowWidth >= 1);
		}

		/// <summary> validate the window scale value</summary>
		/// <param name="windowScale">The Scale</param>
		public static bool validateWindowScale(int windowScale) {
			// Percentage range 1 to 100 inclusive.
			return (windowScale >= 1) && !(windowScale > 100);
		}

		public static bool validateDesktopAssignmentType(String desktopAssignmentType) {
			return Strings.EqualsIgnoreCase("shared", desktopAssignmentType)
			       || Strings.EqualsIgnoreCase("assigned", desktopAssignmentType)
			       || Strings.EqualsIgnoreCase("assign-on-first-use", desktopAssignmentType);
		}
	}
}

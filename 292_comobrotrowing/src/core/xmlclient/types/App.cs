using System;
using System.Collections.Generic;
using System.Linq;

using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.types
{
	/// <summary>
	/// Abstractions for app details returned by a RequestAppData message.
	/// This class supports the requirements by the various request types and their 
	/// related cpmparison/update semantics. 
	/// </summary>
	public class App
	{
		/// <summary>
		/// Bit 0 marks a desktop and bit 1 marks content, both held in typeFlags. For example, a
		/// desktop with content has typeFlags = 3.
		/// </summary>
		private const int AppIsDesktopTypeMask = 1 << 0;
		private const int AppIsContentTypeMask = 1 << 1;

		private readonly string appName;
		private readonly string displayName;
		private readonly string serverType;
		private readonly string[] clientTypes;
		private readonly string radeOfflineMode;
		private readonly string radeLicenseType;
		private readonly string hostId;
		private readonly string hostIdType;
		private readonly string sessionId;
		private readonly int sequenceNum;
		private readonly NameValueTargetTriplet[] clientCookies;
		private int typeFlags;
		private string contentAddress;


		/// <summary>
		/// Ctor by particular args.  The remainder of the args will be set by external class applySettings.
		/// </summary>
		/// <param name="appName">The app name.</param>
		/// <param name="displayName">The display name of the app in question.</param>
		/// <param name="sequenceNum">The sequence/ordinal no. for the app.</param>
		/// <param name="disabled">Whether the app is disabled or not.</param>
		/// <param name="isDesktop">Whether the app is actually a content/file-type - in which case, it is not a desktop.</param>
		/// <param name="contentAdr">The optional content address to be handed to ICAClient.exe + Calendar.</param>
		/// <param name="fileTypes">
		/// The identifier for the file types supported by this app, for when this record is a content or sound type app record..
		/// </param>
		/// <param name="clientCookies"> Cookies associated with app </param>
		/// <param name="serverType"> OS type for application </param>
		/// <param name="clientTypes"> A list of the compatible client types for the application </param>
		/// <param name="radeOfflineMode"> The offline mode controls RADE offline access for a published desktop </param>
		/// <param name="radeLicenseType"> The license type under which RADE is licensed for a published desktop </param>
		public App(string appName, string displayName, int sequenceNum, bool disabled, bool isDesktop, string contentAdr,
		           FileType[] fileTypes, NameValueTargetTriplet[] clientCookies, string serverType,
		           string[] clientTypes, string radeOfflineMode, string radeLicenseType) :
			this(appName, displayName, null, null, null, sequenceNum, disabled, isDesktop, contentAdr, fileTypes, 
			clientCookies, serverType, clientTypes, radeOfflineMode, radeLicenseType)
		{
		}


		/// <summary>
		/// Ctor by particular args.  The remainder of the args will be set by external class applySettings.
		/// </summary>
		/// <param name="appName">The app name.</param>
		/// <param name="displayName">The display name of the app in question.</param>
		/// <param name="hostId">The host identifier.</param>
		/// <param name="hostIdType">The host identifier type</param>
		/// <param name="sessionId">The session identifier</param>
		/// <param name="serverType"> OS type for application </param>
		public App(string appName, string displayName, string hostId, string hostIdType, string sessionId, string serverType) 
		{
            // This constructor sets no flags, cookies or file types. IsDesktop and IsContent start
            // false and ContentAddress starts null.
            this.appName = appName;
            this.displayName = displayName;
            this.hostId = hostId;
            this.hostIdType = hostIdType;
            this.sessionId = sessionId;
            this.serverType = serverType;
            this.clientTypes = null;
            this.Settings = new AppSettings();
		}


		/// <summary>
		/// Ctor by particular args.  The remainder of the args will be set by external class applySettings.
		/// </summary>
		/// <param name="appName">The app name.</param>
		/// <param name="displayName">The display name of the app in question.</param>
		/// <param name="hostId">The host identifier.</param>
		/// <param name="hostIdType">The host identifier type</param>
		/// <param name="sessionId">The session identifier</param>
        /// <param name="sequenceNum">The sequence/ordinal no. for the app.</param>
        /// <param name="disabled">Whether the app is disabled or not.</param>
        /// <param name="isDesktop">Whether the app is actually a content/file-type - in which case, it is not a desktop.</param>
        /// <param name="contentAdr">The optional content address to be handed to ICAClient.exe + Calendar.</param>
        /// <param name="fileTypes">
        /// The identifier for the file types supported by this app, for when this record is a content or sound type app record..
        /// </param>
        /// <param name="clientCookies"> Cookies associated with app </param>
		/// <param name="serverType"> OS type for application </param>
        /// <param name="clientTypes"> A list of the compatible client types for the application </param>
        /// <param name="radeOfflineMode"> The offline mode controls RADE offline access for a published desktop </param>
        /// <param name="radeLicenseType"> The license type under which RADE is licensed for a published desktop </param>
        private App(string appName, string displayName, string hostId, string hostIdType, string sessionId, int sequenceNum, bool disabled, bool isDesktop, 
                    string contentAdr, FileType[] fileTypes, NameValueTargetTriplet[] clientCookies, string serverType, string[] clientTypes, string radeOfflineMode, string radeLicenseType) 
		{
            this.appName = appName;
            this.displayName = displayName;
            this.hostId = hostId;
            this.hostIdType = hostIdType;
            this.sessionId = sessionId;
            this.radeOfflineMode = radeOfflineMode;
            this.radeLicenseType = radeLicenseType;
			this.sequenceNum = sequenceNum;
			this.clientCookies = clientCookies;
			this.serverType	= serverType;
			// The client type array is copied so later changes by the caller do not reach this
			// App. The copy is made again below, with the same result.
			this.clientTypes =  clientTypes != null ? CtxArrays.CreateCopy<string>(clientTypes) : null;

		    // With a null address, the setter is not called, so IsContent stays false.
		    if (contentAdr != null)
			{
				this.ContentAddress = contentAdr;
			}
			this.IsDisabled = disabled;
			this.IsDesktop = isDesktop;
			this.FileTypes = fileTypes;

		    if (clientTypes != null)
		    {
                this.clientTypes = CtxArrays.CreateCopy<string>(clientTypes);
		    }
		    this.Settings = new AppSettings();
		}

		/// <summary>
		/// Sets the details.
		/// </summary>
		/// <param name="src">The src.</param>
		public void setDetails (App src)
		{
			this.IsDisabled = src.IsDisabled;
			this.ContentAddress = src.ContentAddress;
			// Settings is shared with the source App, not copied, so later overlays on one are
			// seen by the other.
			this.Settings = src.Settings;
			// Copying the flags also carries over IsDesktop and IsContent, so they stay consistent
			// with the copied ContentAddress.
			this.typeFlags = src.typeFlags;
			this.FileTypes = src.FileTypes;
		}

		#region Accessors: AppName, DisplayName, HostId, HostIdType, SequenceNum

		/// <summary>
		/// Gets the name of the app.
		/// </summary>
		/// <value>The name of the app.</value>
		public string 
		AppName
		{
			get { return appName; }
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string 
		DisplayName
		{
			get { return displayName; }
		}

        /// <summary>
        /// Gets the server type.
        /// </summary>
        /// <value>The server type.</value>
        public string ServerType
        {
            get { return serverType; }
        }

        /// <summary>
        /// Gets the client types.
        /// </summary>
        /// <value>The client types.</value>
        public string[] ClientTypes
        {
            get { return clientTypes; }
        }

        /// <summary>
        /// Gets the RADE offline mode.
        /// </summary>
        /// <value>The RADE offline mode.</value>
        public string RadeOfflineMode
        {
            get { return radeOfflineMode; }
        }

        /// <summary>
        /// Gets the RADE license type.
        /// </summary>
        /// <value>The RADE license type.</value>
        public string RadeLicenseType
        {
            get { return radeLicenseType; }
        }

		/// <summary>
		/// Gets the host id.
		/// </summary>
		/// <value>The host id.</value>
		public string 
		HostId
		{
			get { return this.hostId; }
		}

		/// <summary>
		/// Gets the host id type.
		/// </summary>
		/// <value>The host id type.</value>
		public string 
		HostIdType
		{
			get { return this.hostIdType; }
		}

		/// <summary>
		/// Gets the session id.
		/// </summary>
		/// <value>The session id.</value>
		public string 
		SessionId
		{
			get { return this.sessionId; }
		}

		/// <summary>
		/// Gets the sequence num.
		/// </summary>
		/// <value>The sequence num.</value>
		public int 
		SequenceNum
		{
			get { return sequenceNum; }
		}

		#endregion

		/// <summary>
		/// Gets a value indicating whether this instance is disabled.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is disabled; otherwise, <c>false</c>.
		/// </value>
		public bool
		IsDisabled
		{
			get;
			private set;
		}

		#region Accessors: IsDesktop, IsContent, ContentAddress
		/// <summary>
		/// Are we a desktop app type?
		/// </summary>
		/// <value><c>true</c> if desktop; otherwise, <c>false</c>.</value>
		public bool 
		IsDesktop
		{
			get
			{
				return App.GetFlag(this.typeFlags, App.AppIsDesktopTypeMask);
			}

			private set
			{
                this.typeFlags = App.SetFlag(this.typeFlags, App.AppIsDesktopTypeMask, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is content.
		/// </summary>
		/// <value><c>true</c> if this instance is content; otherwise, <c>false</c>.</value>
		public bool
		IsContent
		{
			get
			{
				return App.GetFlag(this.typeFlags, App.AppIsContentTypeMask);
			}

			private set
			{
                this.typeFlags = App.SetFlag(this.typeFlags, App.AppIsContentTypeMask, value);
			}
		}

		/// <summary>
		/// Gets the content address.
		/// </summary>
		/// <value>The content address.</value>
		public string 
		ContentAddress
		{
			get
			{
				return this.contentAddress;
			}

			private set
			{
			    // Surrounding whitespace is removed first, then quotes. For example, "  'x.doc' "
			    // becomes x.doc. A value left empty becomes null and clears IsContent.
			    string trimmedContentAddress = (value ?? "").Trim().Trim(new []{'"', '\''});
				
				if (!string.IsNullOrEmpty(trimmedContentAddress))
				{
					this.contentAddress = trimmedContentAddress;
					this.IsContent = true;
				}
				else
				{
					this.contentAddress = null;
					this.IsContent = false;
				}
			}
		}
		#endregion

		#region Accessors: WindowPercentage, WindowWidth, WindowHeight, ColorDepth, SoundType, EncryptionLevel, Startmenu, Desktop, Folder, PublisherName, SSLEnabled
		/// <summary>
		/// Gets the window percentage.
		/// </summary>
		/// <value>The window percentage.</value>
		public int 
		WindowPercentage 
		{ get { return this.Settings.WindowPercentage; } }

		/// <summary>
		/// Gets the width of the window.
		/// </summary>
		/// <value>The width of the window.</value>
		public int 
		WindowWidth 
		{ get { return this.Settings.WindowWidth; } }

		/// <summary>
		/// Gets the height of the window.
		/// </summary>
		/// <value>The height of the window.</value>
		public int 
		WindowHeight 
		{ get { return this.Settings.WindowHeight; } }

		/// <summary>
		/// Gets the color depth.
		/// </summary>
		/// <value>The color depth.</value>
		public int
		ColorDepth
		{ get { return this.Settings.ColorDepth; } }

		/// <summary>
		/// Gets the type of the sound.
		/// </summary>
		/// <value>The type of the sound.</value>
		public string 
		SoundType 
		{ get { return this.Settings.SoundType; } }

		/// <summary>
		/// Gets the encryption level.
		/// </summary>
		/// <value>The encryption level.</value>
		public string 
		EncryptionLevel 
		{ get { return this.Settings.EncryptionLevel; } }

		/// <summary>
		/// Gets a value indicating whether this instance has start menu.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has start menu; otherwise, <c>false</c>.
		/// </value>
		public bool 
		Startmenu 
		{ get { return this.Settings.Startmenu; } }

		/// <summary>
		/// Gets the start menu root directory.
		/// </summary>
		/// <value>The start menu root directory.</value>
		public string 
		StartmenuRoot 
		{ get { return this.Settings.StartmenuRoot; } }

		/// <summary>
		/// Gets the start menu path.
		/// </summary>
		/// <value>The start menu path.</value>
		public string 
		StartmenuPath 
		{ get { return this.Settings.StartmenuPath; } }

		/// <summary>
		/// Gets a value indicating whether this instance has a desktop.
		/// </summary>
		/// <value><c>true</c> if desktop; otherwise, <c>false</c>.</value>
		public bool 
		Desktop 
		{ get { return this.Settings.Desktop; } }

		/// <summary>
		/// Gets the folder.
		/// </summary>
		/// <value>The folder.</value>
		public string 
		Folder 
		{ get { return this.Settings.Folder; } }

		/// <summary>
		/// Gets the name of the publisher.
		/// </summary>
		/// <value>The name of the publisher.</value>
		public string 
		PublisherName 
		{ get { return this.Settings.PublisherName; } }

		/// <summary>
		/// Gets a value indicating whether SSL is enabled.
		/// </summary>
		/// <value><c>true</c> if SSL is enabled; otherwise, <c>false</c>.</value>
		public bool 
		SSLEnabled 
		{ get { return this.Settings.SSLEnabled; } }

		/// <summary>
		/// Gets a value indicating whether Remote Access is Enabled.
		/// </summary>
		/// <value><c>true</c> if Remote Access is Enabled; otherwise, <c>false</c>.</value>
		public bool 
		RemoteAccessEnabled
		{ get { return this.Settings.RemoteAccessEnabled; } }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string 
		Description
		{ get { return this.Settings.Description; } }

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		/// <value>The icon.</value>
		public Icon 
		Icon
		{ get { return this.Settings.Icon; } set { Settings.Icon = value; } }

		/// <summary>
		/// Gets or sets the icon data.
		/// </summary>
		/// <value>The icon data.</value>
		public List<Icon>
		IconData
		{ get { return this.Settings.IconData; } set { Settings.IconData = value; } }

		/// <summary>
		/// Gets the icon data.
		/// </summary>
		/// <value>The icon data.</value>
		public IcoData
		FullIconData
		{ get { return this.Settings.FullIconData; } set { Settings.FullIconData = value; } }

		/// <summary>
		/// Gets the icon hash.
		/// </summary>
		/// <value>The icon hash.</value>
		public string
		FullIconHash
		{
			get { return this.Settings.FullIconHash; }
		}

        /// <summary>
        /// Gets or sets the app settings.
        /// </summary>
        /// <value>The app settings.</value>
        public AppSettings Settings { get; private set; }
		#endregion

		/// <summary>
		/// Apply the new settings (as per RequestAppSettings) while leaving in place those that exist without returned new copies.
		/// </summary>
		/// <param name="newSettings">The new settings to be applied/overlaied to this record.</param>
        public void applySettings(AppSettings newSettings)
        {
            // Only settings that were returned replace existing ones; everything else stays in
            // place.
            Settings.overlaySettings(newSettings);            
        }

        #region Accessors: WindowType, DesktopAssignmentType, DesktopHostName from Settings

        /// <summary>
        /// Gets the type of the window.
        /// </summary>
        /// <value>The type of the window.</value>
        public string
        WindowType
        {
            get { return Settings.WindowType; }
        }

        /// <summary>
        /// Gets the type of the desktop assignment.
        /// </summary>
        /// <value>The type of the desktop assignment.</value>
        public string
        DesktopAssignmentType
        {
            get { return Settings.DesktopAssignmentType; }
        }

        /// <summary>
        /// Gets the name of the desktop host.
        /// </summary>
        /// <value>The name of the desktop host.</value>
        public string
        DesktopHostName
        {
            get { return Settings.DesktopHostName; }
        }

        #endregion

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="o">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool 
		Equals (object o)
		{
			App a = o as App;

			// Equality ignores case in AppName and compares SequenceNum; other fields are not
			// compared.
			return a != null && 
			       Strings.EqualsIgnoreCase(a.AppName, this.AppName) && 
			       a.SequenceNum == this.SequenceNum;	
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode ()
		{
			// The hash ignores case in appName, as Equals does, so apps whose names differ only in
			// case hash the same.
			return 13 ^
			       (appName == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(appName)) ^
			       (sequenceNum.GetHashCode());
		}

		/// <summary>
		/// Gets the first FileType amongst the app's supported file types that supports a particular file extension 
		/// (example: "doc", "xls", "txt", etc).
		/// </summary>
		/// <param name="extension">The extension to search for.</param>
		/// <returns>If any support the extension, the first file type;  otherwise, <c>null</c>.</returns>
		public FileType
		getFileTypeByExtension(string extension)
		{
			if (this.FileTypes == null)
			{
				return null;
			}

			// When several file types support the extension, the first in the array wins.
			FileType file = this.FileTypes.FirstOrDefault(@file => @file.supportsExtension(extension));

			return file;
		}

		/// <summary>
		/// Gets the first FileType amongst the app's supported file types that supports a particular mime type
		/// </summary>
		/// <param name="mimeType">The mime-type to search for.</param>
		/// <returns>If any support the mime-type, the first file type;  otherwise, <c>null</c>.</returns>
		public FileType
		getFileTypeByMimeType (string mimeType)
		{
			if (this.FileTypes == null)
			{
				return null;
			}

			FileType file = this.FileTypes.FirstOrDefault(@file => @file.supportsMimeType(mimeType));

			return file;
		}

		/// <summary>
		/// Gets the optional cookies supplied with the app (by name, value, site and optional published app)
		/// </summary>
		/// <value>The client cookies.</value>
		public NameValueTargetTriplet[] 
		ClientCookies
		{
			get { return this.clientCookies; }
		}

		/// <summary>
		/// Gets the file types.
		/// </summary>
		/// <value>The file types.</value>
		public FileType[] 
		FileTypes
		{
			get;
			private set;
		}

        #region Accessors: RadeInitialApp, RadeExtraCmdLine, RadeRunSaferLevel from Settings

        /// <summary>
        /// Gets the running initial app for the desktop when using RADE.
        /// </summary>
        /// <value>The RADE initial app.</value>
        public string RadeInitialApp
        {
           get { return Settings.RadeInitialApp; }
        }

        /// <summary>
        /// Gets any additional command line switches to pass to the RADE agent.
        /// </summary>
        /// <value>The RADE extra cmd line.</value>
        public string RadeExtraCmdLine
        {
            get { return Settings.RadeExtraCmdLine; }
        }

        /// <summary>
        /// Gets the run safer level for RADE.  Allowed run safer settings are specific to specific users and user groups.
        /// </summary>
        /// <value>The RADE run safer level.</value>
        public string RadeRunSaferLevel
        {
            get { return Settings.RadeRunSaferLevel; }
        }

        #endregion

        /// <summary>
        /// Accessor and setter for the list of permission the user has to access this app.
        /// </summary>
        public List<string> Permissions
        {
            get;
            set;
        }

	    /// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string 
		ToString()
		{
			string s;
            s = "App details:\n";
			s += "appName = " + AppName + "\n";
			s += "displayName = " + DisplayName + "\n";
			s += "hostId = " + HostId + "\n";
			s += "hostIdType = " + HostIdType + "\n";
			s += "sessionId = " + SessionId + "\n";
			s += "sequenceNum = " + SequenceNum + "\n";

			s += "disabled = " + IsDisabled + "\n";


			return s; 
		}

        #region private static helpers: GetFlag, SetFlag
        /// <summary>
        /// Sets the flag.
        /// </summary>
        /// <param name="flags">The flags.</param>
        /// <param name="mask">The mask.</param>
        /// <param name="value">if set to <c>true</c>, [value].</param>
        /// <returns></returns>
        private static int 
        SetFlag(int flags, int mask, bool value)
        {
            int result;
            if (!value)
            {
                // Clearing a bit leaves the other flags as they were. For example, flags 3 with
                // mask 1 gives 2.
                result = flags & ~mask;
                return result;
            }
            result = flags | mask;
            return result;
        }

        /// <summary>
        /// Gets the flag.
        /// </summary>
        /// <param name="flags">The flags.</param>
        /// <param name="mask">The mask.</param>
        /// <returns></returns>
        private static bool
        GetFlag(int flags, int mask)
        {
            int num = flags & mask;
            return num != 0;
        }
        #endregion
	}
}

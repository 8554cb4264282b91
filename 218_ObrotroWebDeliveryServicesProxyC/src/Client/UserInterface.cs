using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Configuration element
    /// </summary>
    public class UserInterface : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Values meant for FrameOptions. Configuration must match these strings exactly as spelled
        /// here.
        /// </summary>
        public const string FRAME_OPTIONS_ALLOW = "allow";
        public const string FRAME_OPTIONS_SAMEORIGIN = "sameorgin";
        public const string FRAME_OPTIONS_DENY = "deny";

        private const string FrameOptionsAttribute = "frameOptions";
        private const string AutoLaunchDesktopAttribute = "autoLaunchDesktop";

        private const string WorkspaceControlElement = "workspaceControl";
        private const string ReceiverConfigurationElement = "receiverConfiguration";
        private const string UiViewsElement = "uiViews";
        private const string AppShortcutsElement = "appShortcuts";


        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(FrameOptionsAttribute, IsRequired = true, DefaultValue = FRAME_OPTIONS_DENY)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public string FrameOptions
        {
            // Defaults to FRAME_OPTIONS_DENY. No validator limits the value to the three
            // constants.
            get { return (string)base[FrameOptionsAttribute]; }
            set { base[FrameOptionsAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(AutoLaunchDesktopAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool AutoLaunchDesktop
        {
            // Required, with no default.
            get { return (bool) base[AutoLaunchDesktopAttribute]; }
            set { base[AutoLaunchDesktopAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
		[ConfigurationProperty(WorkspaceControlElement, IsRequired = true)]
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
		public WorkspaceControl WorkspaceControl
        {
			// Nested required element, so it is never null after a successful load.
			get { return (WorkspaceControl)base[WorkspaceControlElement]; }
			set { base[WorkspaceControlElement] = value; }

        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(ReceiverConfigurationElement, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public ReceiverConfiguration ReceiverConfiguration
        {
            // Nested required element.
            get { return (ReceiverConfiguration) base[ReceiverConfigurationElement]; }
            set { base[ReceiverConfigurationElement] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UiViewsElement, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public UiViews UiViews
        {
            // Nested required element.
            get { return (UiViews) base[UiViewsElement]; }
            set { base[UiViewsElement] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(AppShortcutsElement, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public AppShortcuts AppShortcuts
        {
            // This resolves to the Client AppShortcuts type, not the Server type of the same name.
            get { return (AppShortcuts)base[AppShortcutsElement]; }
            set { base[AppShortcutsElement] = value; }
        }
    }
}

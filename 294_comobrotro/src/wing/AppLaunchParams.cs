using System;

using com.obrotro.authentication;
using com.obrotro.wing.types;
using com.obrotro.wing.config;
using com.obrotro.wing.util;
using System.Linq;

namespace com.obrotro.wing
{
    /// <summary>
    /// The AppLaunchParams object is a collection of settings that affect the format of an ICA file used 
    /// to communicate with an appserver. The AppLaunchParams object is broken up into two parts: the LaunchOverride
    /// class, and the ICAFile object.
    /// 
    /// The LaunchOverride object is used to collect client-side changes which should affect the retrieved ICA file.
    /// These settings usually come from storefront concepts, such as storefront configuration or storefront user changes,
    /// and the assumption is that they do not come from a remote location (so they are trusted).
    /// We do not allow LaunchOverride to overwrite problematic (security/functionality-impacting) ICA settings. This keeps
    /// load balancers and external communication from tampering with sensitive functionality.
    /// 
    /// The ICAFile object, however, does not have such restrictive rules; this object can used to force override
    /// ICA string values. It should be used sparingly, and is intended more for testing and troubleshooting purposes
    /// than storefront operation.
    /// </summary>
    public sealed class AppLaunchParams
    {
        private ClientType launchClientType;

        /// <summary>
        /// Starts with an empty LaunchOverride and no IcaOverride; IcaOverride stays null until
        /// ApplyIcaOverride is called with a non-null file.
        /// </summary>
        public AppLaunchParams(ClientType launchClientType)
        {
            this.LaunchClientType = launchClientType;
            this.LaunchOverride = new LaunchOverride();
        }

        public LaunchOverride LaunchOverride { get; private set; }
        public ICAFile IcaOverride { get; private set; }
        public ClientType LaunchClientType
        {
            get { return this.launchClientType; }
            set
            {
                if (value == null)
                    throw new ArgumentException("clientType cannot be null");
                this.launchClientType = value;
            }
        }

        public ClientType PrimaryClientType { get; set; }

        public bool SupportOfflineStreamingLaunch { get; set; }

        /// <summary>
        /// This value is used when talking to CG to try to close a session which was incomplete launch.
        /// This could be a random and unique value as long as we can track it from launch through ending.
        /// </summary>
        public string LaunchRetryKey { get; set; }

        /// <summary>
        /// Session template of formatted ICA file
        /// Should contain template parameters
        /// </summary>
        public string IcaTemplate { get; set; }

        /// <summary>
        /// Uses the supplied ICAFile as a set of forced overrides for the LaunchParams object. This does not modify
        /// the current ICA override, but creates a new ICA file and updates the LaunchOverride with the supplied file.
        /// </summary>
        public void ApplyIcaOverride(ICAFile icaOverrideFile, string appId)
        {
            

            //nothing to do
            if(icaOverrideFile == null)
                return;

            // Copying keeps later changes to the caller's file from reaching the stored override.
            ICAFile newFile = new ICAFile(icaOverrideFile); //defensive copy

            //this overlay occurs with the result of newFile being the new ICA override
            newFile.overrideWith(this.IcaOverride);
            // Values already present in the earlier IcaOverride take priority over the newly
            // supplied file, because newFile is overridden with them.
            IcaOverride = newFile;

            //now apply the same overlay to the launch override
            LaunchOverride overlay = icaOverrideFile.convertToLaunchOverride(appId);
            // The launch override receives only the new file's conversion, not the merged result.
            LaunchOverride.UpdateWith(overlay);      
        }
    }
}

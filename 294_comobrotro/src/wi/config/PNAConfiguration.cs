using com.obrotro.wi.types;

namespace com.obrotro.wi.config
{
	/// <summary>
	/// Legacy-client settings. The constructor gives each grouping its own fresh instance and
	/// starts password change as DIRECT_ONLY, so callers never see these members as null.
	/// </summary>
	public class PNAConfiguration : Configuration
	{
		/// <summary>
		/// Constructor - sets default values.
		/// </summary>
		public PNAConfiguration()
		{
			this.AppAccessMethodConfiguration = new AppAccessMethodConfiguration();
			this.ChangePasswordMethod = PNAChangePasswordMethod.DIRECT_ONLY;
		    this.ClearTypeRemotingConfiguration = new ClearTypeRemotingConfiguration();
		}

        /// <summary>
        /// Gets the app access method config grouping
        /// </summary>
        public AppAccessMethodConfiguration AppAccessMethodConfiguration { get; private set; }
		
		/// <summary>
		/// Gets or sets the change password method
		/// </summary>
		public PNAChangePasswordMethod ChangePasswordMethod { get; set; }

        /// <summary>
        /// Gets the clear type remoting config grouping
        /// </summary>
        public ClearTypeRemotingConfiguration ClearTypeRemotingConfiguration { get; private set; }
    }
}

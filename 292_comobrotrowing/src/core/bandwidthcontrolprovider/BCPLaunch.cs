using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.bandwidthcontrolprovider
{
	/// <summary>
	/// BCPLaunch consumes user's bandwidth profile and replaces the 
	/// app launch info and launch override info of the app res
	/// </summary>
	public class BCPLaunch : MPSLaunch, Behavior
	{
		/// <summary>
		/// Each transaction in MPSSource has its own type of launch interface
		/// which wraps other transactions.
		/// BCPLaunch will forward the launch command to the wrapped launch interfaces.
		/// </summary>
		private readonly MPSLaunch mpslaunch;

		public BCPLaunch(MPSLaunch m)
		{
			if (m == null)
			{
				throw new ArgumentException("BCPLaunch: constructor cannot have null argument");
			}
			mpslaunch = m;
		}

		#region MPSLaunch Methods

		/// <summary>
		/// Represents the 'launch' command. Applies the user's bandwidth profile to
		/// remote launches and forwards the call to the wrapped launch interface.
		/// </summary>
		/// <param name="parameters">parameters containing the return address</param>
		/// <param name="env">the evaluated user context</param>
		/// <param name="appLaunchParams">the launch parameters</param>
		/// <returns>Common AppLaunch Info (which happens to contain ICA configuration and in future maybe more)</returns>
		public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
		{
			if (env == null)
			{
				throw new
					ArgumentException("BCPLaunch: cannot launch with null context");
			}

			if (appLaunchParams.LaunchClientType.AppAccessMethod == AppAccessMethod.REMOTE)
			{
				// env.AccessPrefs must be non-null. Only remote launches are changed.
				modifyRemoteAppLaunchInfo(appLaunchParams.LaunchOverride, env.AccessPrefs.BandwidthProfile);
			}

			var info = mpslaunch.Launch(parameters, env, appLaunchParams);
			return info;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// replaces the app launch info and launch override info 
		/// </summary>
		/// <param name="launchOverride"></param>
		/// <param name="bp"></param>
		private static void modifyRemoteAppLaunchInfo(LaunchOverride launchOverride, BandwidthProfile bp)
		{
            // The profile is recorded even when it is null. In that case the other override fields
            // keep their prior values.
            launchOverride.BandwidthProfile = bp;

			if (bp == null) return;

			// Only HIGH gets high audio and true color. Every other profile turns audio off and
			// uses high color, overriding the access-preference values.
			if (bp == BandwidthProfile.HIGH)
			{
				launchOverride.AudioQuality = AudioQuality.HIGH;
				launchOverride.ColorDepth = ColorDepth.COLOR_TRUE;
			}
			else
			{
				launchOverride.AudioQuality = AudioQuality.OFF;
				launchOverride.ColorDepth = ColorDepth.COLOR_HIGH;
			}
			// Enable Printing options only when Bandwidth Profile is HIGH/MEDIUM_HIGH 
			var allowPrint = bp == BandwidthProfile.HIGH || bp == BandwidthProfile.MEDIUM_HIGH;

			// For example, MEDIUM_HIGH enables printing while getting the reduced audio and color
			// of the else branch.
			launchOverride.ClientPrinterSpooling = allowPrint;
			launchOverride.ClientPrinterPortMapping = allowPrint;
		}
		#endregion
	} // BCPLaunch
}

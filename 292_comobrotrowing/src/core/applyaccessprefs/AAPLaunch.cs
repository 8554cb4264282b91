/*
 * Wraps another MPSLaunch so that, for remote launches, the user's access preferences are written
 * into the launch override before the call is forwarded. Only preferences that are set are copied,
 * so unset ones keep the override's existing values. Launches with any other access method pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.applyaccessprefs
{
	public class AAPLaunch : MPSLaunch, Behavior
	{
		private readonly MPSLaunch wrappedLaunch;

		public AAPLaunch(MPSLaunch launch)
		{
			if (launch == null)
			{
				throw new ArgumentException("AAPLaunch: constructor cannot have null argument");
			}
			wrappedLaunch = launch;
		}

		public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env,
		                                  AppLaunchParams appLaunchParams)
		{
			if (env == null)
			{
				throw new ArgumentException("AAPLaunch: attempting to launch with null user context");
			}

			if (appLaunchParams.LaunchClientType.AppAccessMethod == AppAccessMethod.REMOTE)
			{
				// The override is changed in place before delegating, so the wrapped launch reads
				// the adjusted values; doing this after the wrapped call would have no effect on
				// the launch.
				modifyRemoteAppLaunchInfo(appLaunchParams.LaunchOverride, env.AccessPrefs);
			}

			var info = wrappedLaunch.Launch(parameters, env, appLaunchParams);
			return info;
		}

		/// <summary>
		/// Each non-null preference replaces the matching override field, while a null preference
		/// means the user left it unset.
		/// </summary>
		private static void modifyRemoteAppLaunchInfo(LaunchOverride launchOverride, AccessPrefs ap)
		{
			if (ap.AllowClearTypeRemoting != null)
			{
				launchOverride.AllowFontSmoothing = ap.AllowClearTypeRemoting;
			}
			if (ap.AppDisplaySize != null)
			{
				launchOverride.DisplaySize = ap.AppDisplaySize;
			}
			if (ap.AudioQuality != null)
			{
				launchOverride.AudioQuality = ap.AudioQuality;
			}
			if (ap.ColorDepth != null)
			{
				launchOverride.ColorDepth = ap.ColorDepth;
			}
			if (ap.PrinterEnabled != null)
			{
				// One printer preference drives both port mapping and spooling, so the two are
				// equal after it is applied.
				launchOverride.ClientPrinterPortMapping = ap.PrinterEnabled;
				launchOverride.ClientPrinterSpooling = ap.PrinterEnabled;
			}
			if (ap.SpecialFolderRedirectionEnabled != null)
			{
				launchOverride.SpecialFolderRedirectionEnabled = ap.SpecialFolderRedirectionEnabled;
			}
			if (ap.COMPortEnabled != null)
			{
				launchOverride.COMPortMappingEnabled = ap.COMPortEnabled;
			}
			if (ap.VirtualCOMPortEnabled != null)
			{
				launchOverride.VirtualCOMPortEnabled = ap.VirtualCOMPortEnabled;
			}
			if (ap.KeyPassthroughOption != null)
			{
				launchOverride.KeyPassthroughOption = ap.KeyPassthroughOption;
			}
			if (ap.SmartCardAuth != null)
			{
				// The three authentication flags are cast to bool only after their null checks, so
				// an unset preference cannot throw here.
				launchOverride.UseSmartCardAuth = (bool)ap.SmartCardAuth;
			}
			if (ap.PassthroughAuth != null)
			{
				launchOverride.UsePassthroughAuth = (bool)ap.PassthroughAuth;
			}
			if (ap.SSPIAuth != null)
			{
				launchOverride.UseSSPIAuth = (bool)ap.SSPIAuth;
			}

			if (ap.PrefLocale != null)
			{
				launchOverride.Locale = ap.PrefLocale;
			}
		}
	}
}

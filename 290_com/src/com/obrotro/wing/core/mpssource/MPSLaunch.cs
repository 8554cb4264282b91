using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// a behavior which can perform a corresponding launch action.
    /// </summary>
    public interface MPSLaunch : Behavior
    {
        /// <summary>
        /// Launch the app
        /// </summary>
        /// <param name="launchParams">contains params necessary for launching app with ticketing and no ticketing, must contains the cached ticket key.</param>
        /// <returns>the launch information of the app</returns>
        /// <exception cref="com.obrotro.wing.TransportException">fail to initiate a transport attempt</exception>
        CommonAppLaunchInfo Launch(Dictionary<Object, Object> launchParams, Context env, AppLaunchParams appLaunchParams);

    }

    /// <summary>
    /// Keys for entries in the launch parameter dictionary passed to MPSLaunch.Launch.
    /// </summary>
    public static class MPSLaunchConst
    {
        /// <summary>
        /// If this value is marked "true", ask Web Interface to go to secondary farm to get ICA file
        /// </summary>
        public static readonly String USE_ALTERNATE = "UseAlternate";

        /// <summary>
        /// the preferred server address type used to find the best address to communicate with server. "default" means use default address.
        /// </summary>
        public static readonly String ADDRESS_TYPE = "AddressType";

        /// <summary>
        /// This value can either be true or false. If true, Web Interface will not send load bias request.
        /// </summary>
        public static readonly String NO_LOAD_BIAS = "NoLoadBias";
    }
}

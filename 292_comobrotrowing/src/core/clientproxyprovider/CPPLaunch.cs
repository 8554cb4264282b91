/*
 * Decorates an existing launch: the wrapped launch runs first, then the client proxy policy is
 * evaluated for the client's address. For remote-access launches, the resulting proxy is attached
 * to the launch info.
 */
namespace com.obrotro.wing.core.clientproxyprovider
{
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using System.CodeDom.Compiler;
using com.obrotro.wing.core.mpssource;
using types;

public class CPPLaunch: MPSLaunch, Behavior
{
    public CPPLaunch(MPSLaunch m, ClientProxyPolicy p, GlobalConfiguration g)
    {
        if (m == null || p == null || g ==null)
        {
            throw new ArgumentException("CPPLaunch: constructor cannot have null argument");
        }
        mpslaunch = m;
        policy = p;
        globalConf = g;
    }

    /// <summary>
    /// Triggers launching of the resource
    /// </summary>
    /// <param name="parameters">App launch parameters as defined</param>
    /// <param name="env">the user environment</param>
    /// <param name="appLaunchParams">the launch client parameters</param>
    /// <returns>App Launch information</returns>

    public CommonAppLaunchInfo Launch(Dictionary<Object, Object> parameters, Context env, AppLaunchParams appLaunchParams)
    {

        #region parameter check
        if (env == null)
        {
            throw new ArgumentException("CPPLaunch: attempting to launch with null user context");
        }

        #endregion
        var launchInfo = mpslaunch.Launch(parameters, env, appLaunchParams);

        // Whether a client-supplied address is honoured depends on the global
        // TrustClientSuppliedAddresses setting; a null address reaches the policy as a null
        // string.
        var clientAddress = env.ClientDeviceInfo.getAddress(globalConf.TrustClientSuppliedAddresses);
        ProxySpecification proxy = policy.Evaluate(clientAddress == null ? null : clientAddress.ToString());

        // The policy is evaluated for every launch, but only REMOTE access attaches the proxy, and
        // the cast there assumes the wrapped launch returned an AppLaunchInfo.
        if (appLaunchParams.LaunchClientType.AppAccessMethod == AppAccessMethod.REMOTE)
        {
            AppLaunchInfo appLaunchInfo = (AppLaunchInfo)launchInfo;
            appLaunchInfo.NetworkProxy = proxy;
        }            

        return launchInfo;
    }

    private MPSLaunch mpslaunch;
    private ClientProxyPolicy policy;
    private GlobalConfiguration globalConf;
}
}

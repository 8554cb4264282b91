/*
 * Launch wrapper used for document resources. The wrapped player's launch runs unchanged, and its
 * command line is then replaced by the document URL, so the player executable is started with the
 * document as its command line.
 */
namespace com.obrotro.wing.core.ftaprovider
{
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using System.CodeDom.Compiler;
using com.obrotro.wing.core.xmlclient;

    public sealed class FTALaunch: MPSLaunch, Behavior
    {
        public FTALaunch(MPSLaunch wrappedLaunch, String documentUrl)
        {
            if (wrappedLaunch == null || documentUrl == null)
            {
                throw new ArgumentException("FTALaunch: constructor cannot have null argument");
            }
            mpslaunch = wrappedLaunch;
            docURL = documentUrl;
        }

        /// <summary>
        /// Triggers launching of the resource
        /// </summary>
        /// <param name="parameters">App launch parameters as defined</param>
        /// <param name="env">the user environment</param>
        /// <returns>App Launch information</returns>
        public new CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
            // The new modifier hides the base member: a call made through an MPSLaunch-typed
            // reference does not reach this method.
            CommonAppLaunchInfo launchInfo;
            launchInfo = mpslaunch.Launch(parameters, env, appLaunchParams);
            // Whatever command line the wrapped launch produced is discarded.
            launchInfo.CommandLine = docURL; // override
            return launchInfo;
        }
    
        private readonly MPSLaunch mpslaunch;
        private readonly String docURL;
    }
}

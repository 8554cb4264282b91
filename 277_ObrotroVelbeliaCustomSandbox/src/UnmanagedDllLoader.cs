/*
 * Declares a type with no state or behavior beyond a public parameterless constructor; deriving
 * from MarshalByRefObject means an instance created in another AppDomain is reached through a
 * proxy rather than copied.
 */
using System;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.CustomSandbox
{
    /// <summary>
    /// -----------------------------------------------------------------------------
    /// Project: UnmanagedDllLoader
    /// Module: UnmanagedDllLoader
    /// 
    /// Placeholder loader for unmanaged DLLs.
    /// </summary>
    /// -----------------------------------------------------------------------------
    public class UnmanagedDllLoader : MarshalByRefObject
    {
        public UnmanagedDllLoader()
        {
        }
    }
}

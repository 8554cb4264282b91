namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Reflection;

#if CODE_ANALYSIS    
    using System.Diagnostics.CodeAnalysis;
#endif

    public class LegacyXenAppGpo : IDescriptor
    {
        private static bool? _loaded;

        private static Type _gpoType;

        public static object CreateParameters()
        {
            return Invoke("get_Parameters");
        }

        public static object InitializeDefaultDrives()
        {
            return Invoke("InitializeDefaultDrives");
        }

        private readonly RuntimeDefinedParameterDictionary _parameters;

        public LegacyXenAppGpo(RuntimeDefinedParameterDictionary parameters)
        {
            _parameters = parameters;
        }

        public object GetMachineGpo()
        {
            return Invoke("GetMachineGpo", _parameters);
        }

        public object GetMachineType()
        {
            return GpoType.Stream;
        }

        public object GetUserGpo()
        {
            return Invoke("GetUserGpo", _parameters);
        }

        public object GetUserType()
        {
            return GpoType.Stream;
        }

        public void Save()
        {
            Invoke("Save", _parameters);
        }

        public void Refresh()
        {
            Invoke("Refresh", _parameters);
        }

        private static object Invoke(string name, params object[] parameters)
        {
            if (!LoadAssembly())
            {
                return null;
            }

            try
            {
                return _gpoType.GetMethod(name).Invoke(null, parameters);
            }
            catch (TargetInvocationException internalException)
            {
                // ReSharper disable once PossibleNullReferenceException
                throw internalException.InnerException;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool LoadAssembly()
        {
            if (_loaded.HasValue)
            {
                return _loaded.Value;
            }

            var progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (progFiles.EndsWith(" (x86)", StringComparison.OrdinalIgnoreCase))
            {
                progFiles = progFiles.Substring(0, progFiles.Length - " (x86)".Length);
            }

            var assembly = new[]
                               {
                                   Path.Combine(progFiles + " (x86)", @"Obrotro\Group Policy\Management\Extensions\PSE.FarmGpo.dll"),
                                   Path.Combine(progFiles, @"Obrotro\Group Policy\Management\Extensions\PSE.FarmGpo.dll")
                               }.Where(File.Exists).FirstOrDefault();
            if (assembly != null)
            {
                try
                {
                    var asm = Assembly.LoadFrom(assembly);
                    _gpoType = asm.GetType("Obrotro.CMI.PSE.FarmGpo.ImaGpo");
                }
                catch (Exception)
                {
                }
            }
            _loaded = _gpoType != null;
            return _loaded.Value;
        }
    }
}

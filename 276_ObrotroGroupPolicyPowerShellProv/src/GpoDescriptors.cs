/*
 * Discovers descriptor types by full name in the extension assemblies and drives every provider
 * operation through methods found on them by reflection. The type names come from a multi-string
 * registry value under HKLM, read through both the 64-bit and 32-bit views, with three built-in
 * names as the fallback. Static CreateParameters and InitializeDefaultDrives methods supply
 * dynamic parameters and default drives. A descriptor instance is built once from the bound
 * parameters and cached in the same dictionary. Later calls reuse it to build user and computer
 * scopes, supported versions and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    internal static class GpoDescriptors
    {
        /// <summary>
        /// The general catch is deliberate: a failure in one descriptor type is traced, and drives
        /// from the other types are still collected.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static IEnumerable<PSDriveInfo> InitializeDefaultDrives(ProviderInfo providerInfo)
        {
            var driveInfos = new List<PSDriveInfo>();

            // Invoking with a null target means only static InitializeDefaultDrives methods can be
            // called; a type without the method is filtered out here.
            var initialize = from t in DescriptorTypes
                             select t.GetMethod("InitializeDefaultDrives")
                                 into m
                                 where m != null
                                 select m;

            foreach (var method in initialize)
            {
                try
                {
                    var defaultDrivesDict = Invoke(method, null) as IEnumerable<RuntimeDefinedParameterDictionary>;
                    if (defaultDrivesDict == null)
                    {
                        continue;
                    }

                    // Each returned dictionary becomes one drive, with unset keys defaulting to an
                    // empty name and description, a "\\" root and no credential. The dictionary
                    // travels with the DriveInfo. The query runs inside the try, so casting errors
                    // in a value are also caught and traced.
                    driveInfos.AddRange(from dict in defaultDrivesDict
                                        select new DriveInfo(new PSDriveInfo(
                                            ValueIfSet<string>(dict, "Name", string.Empty),
                                            providerInfo,
                                            ValueIfSet<string>(dict, "Root", "\\"),
                                            ValueIfSet<string>(dict, "Description", string.Empty),
                                            ValueIfSet<PSCredential>(dict, "Credential", null)),
                                                             dict));
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }

            return driveInfos;
        }

        /// <summary>
        /// Unlike ParameterSets, this is not cached: each read calls every CreateParameters again
        /// and builds a fresh merged dictionary.
        /// </summary>
        internal static RuntimeDefinedParameterDictionary Parameters
        {
            get
            {
                var diParams = (from type in DescriptorTypes
                                select new { type, method = type.GetMethod("CreateParameters") }
                                   into a
                                   where a.method != null
                                   select new { a.type, paramDict = a.method.Invoke(null, null) as RuntimeDefinedParameterDictionary }
                                      into a
                                      where a.paramDict != null
                                      from param in a.paramDict.Values
                                      select param).ToArray();

                var diParamDict = new RuntimeDefinedParameterDictionary();
                // Parameters from all descriptor types share one dictionary, so Add throws if two
                // types declare the same parameter name.
                foreach (var diParam in diParams)
                {
                    diParamDict.Add(diParam.Name, diParam);
                }

                return diParamDict;
            }
        }

        internal static VersionToken GetSupportedVersions(RuntimeDefinedParameterDictionary diParams)
        {
            var descriptor = GetDescriptor(diParams);
            // When the descriptor has no SupportedVersions method, or it returns null, the default
            // string is decoded instead.
            var value = GetValue<string>(descriptor, "SupportedVersions", "P=*");

            return VersionTokenDecoder.CreateFromString(value);
        }

        internal static IEnumerable<IScope> CreateModel(RuntimeDefinedParameterDictionary diParams)
        {
            var descriptor = GetDescriptor(diParams);

            // A phase whose GPO method is missing or returns null yields a null scope, which is
            // dropped. The result therefore holds zero, one or two scopes.
            IScope[] scopes = { CreateScope(descriptor, "GetUserType", "GetUserGpo", Phase.User), CreateScope(descriptor, "GetMachineType", "GetMachineGpo", Phase.Computer) };

            return scopes.Where(s => s != null);
        }

        internal static void Refresh(RuntimeDefinedParameterDictionary diParams)
        {
            var descriptor = GetDescriptor(diParams);

            // Refresh is optional on a descriptor; without it this call does nothing.
            var refresh = descriptor.GetType().GetMethod("Refresh");

            if (refresh == null)
            {
                return;
            }

            Invoke(refresh, descriptor);
        }

        /// <summary>
        /// The descriptor is resolved at most once per parameter dictionary, because it is stored
        /// back under "Descriptor" and found by the first lookup on later calls.
        /// </summary>
        private static object GetDescriptor(RuntimeDefinedParameterDictionary diParams)
        {
            var descriptor = ValueIfSet<object>(diParams, "Descriptor", null);
            if (descriptor == null)
            {
                // Only parameters marked as set count, and those with no parameter set name are
                // ignored. The set parameters must all belong to one set. If they come from two
                // distinct sets, or none, Count is not 1 and binding fails.
                var parameterSets = (from r in diParams.Values
                                     where r.IsSet
                                     select GetParameterSet(r)
                                    into s
                                    where s != null
                                    select s).Distinct();

                if (parameterSets.Count() != 1)
                {
                    throw new ParameterBindingException();
                }

                var descriptorType = ParameterSets[parameterSets.First()];

                // The chosen descriptor type must have a public constructor taking the parameter
                // dictionary; the same dictionary is handed over.
                var constructor = descriptorType.GetConstructor(new[] { typeof(RuntimeDefinedParameterDictionary) });

                descriptor = constructor.Invoke(new object[] { diParams });

                diParams["Descriptor"] = new RuntimeDefinedParameter { Value = descriptor };
            }
            return descriptor;
        }

        private static Scope CreateScope(object descriptor, string typeMethod, string gpoMethod, Phase phase)
        {
            // A missing type method gives GpoType.Unknown, and a missing UseXml gives false.
            var gpoType = GetValue(descriptor, typeMethod, GpoType.Unknown);
            var useXml = GetValue(descriptor, "UseXml", false);

            var gpoFromDescriptor = GetValue<object>(descriptor, gpoMethod, null);
            if (gpoFromDescriptor == null)
            {
                return null;
            }

            GpoLocation gpoLocation = null;

            // The GPO method may return a Stream or a path string. Anything that is not a Stream
            // is cast to string, so any other type throws InvalidCastException.
            var stream = gpoFromDescriptor as Stream;
            if (stream == null)
            {
                // not stream
                var path = (string)gpoFromDescriptor;

                gpoLocation = new PathLocation(gpoType, path) { UseXml = useXml };
            }
            else
            {
                // stream
                var gpoLocationStream = new StreamLocation(stream) { UseXml = useXml };
                gpoLocation = gpoLocationStream;

                // The save, refresh and change-id hooks are each optional. When present, each is
                // wrapped so a non-long or null result becomes 0. For example, a Save returning
                // null gives 0L.
                var save = descriptor.GetType().GetMethod("Save");

                if (save != null)
                {
                    gpoLocationStream.SaveDocumentFunction =
                            () => Invoke(save, descriptor) as long? ?? 0L;
                }

                var refresh = descriptor.GetType().GetMethod("Refresh");

                if (refresh != null)
                {
                    gpoLocationStream.RefreshDocumentFunction =
                        () => Invoke(refresh, descriptor) as long? ?? 0L;
                }

                var changeId = descriptor.GetType().GetMethod("GetCurrentChangeId");

                if (changeId != null)
                {
                    gpoLocationStream.CurrentChangeIdFunction =
                        () => Invoke(changeId, descriptor) as long? ?? 0L;
                }
            }

            return new Scope(gpoLocation, phase);
        }

        /// <summary>
        /// A missing method or a null result both return the default. Otherwise the result is cast
        /// to T, so a boxed int read as long throws InvalidCastException.
        /// </summary>
        private static T GetValue<T>(object descriptor, string method, T defaultValue)
        {
            var meth = descriptor.GetType().GetMethod(method);

            if (meth == null)
            {
                return defaultValue;
            }

            var gpoTypeObject = Invoke(meth, descriptor);
            if (gpoTypeObject == null)
            {
                return defaultValue;
            }

            return (T)gpoTypeObject;
        }

        /// <summary>
        /// Lazily caches what LoadTypes returns. That is a deferred query, so the assemblies are
        /// scanned again each time the cached sequence is enumerated.
        /// </summary>
        private static IEnumerable<Type> DescriptorTypes
        {
            get
            {
                if (_descriptorTypes == null)
                {
                    _descriptorTypes = LoadTypes();
                }

                return _descriptorTypes;
            }
        }

        /// <summary>
        /// Maps each parameter set name to the descriptor type that declares it. Distinct removes
        /// repeats of the same type and set pair, but the same set name from two types makes
        /// ToDictionary throw.
        /// </summary>
        private static IDictionary<string, Type> ParameterSets
        {
            get
            {
                if (_parameterSets == null)
                {
                    var parameterSetsList = (from type in DescriptorTypes
                                             select new { type, method = type.GetMethod("CreateParameters") }
                                             into a
                                             where a.method != null
                                             select new { a.type, paramDict = a.method.Invoke(null, null) as RuntimeDefinedParameterDictionary }
                                             into a
                                             where a.paramDict != null
                                             from param in a.paramDict.Values
                                             select new { a.type, set = GetParameterSet(param) }).Distinct();
                    _parameterSets = parameterSetsList.ToDictionary(x => x.set, x => x.type);
                }
                return _parameterSets;
            }
        }

        private static IEnumerable<Type> LoadTypes()
        {
            var toFind = ReadDescriptorTypes();

            // An absent, unreadable or empty registry value falls back to the three built-in
            // descriptor names.
            if (toFind == null || !toFind.Any())
            {
                toFind = new[]
                {
                    "Obrotro.GroupPolicy.Schema.GpoDescriptors.DomainGpo",
                    "Obrotro.GroupPolicy.Schema.GpoDescriptors.LocalGpo",
                    "Obrotro.GroupPolicy.Schema.GpoDescriptors.FileGpo"
                };
            }

            // Names are matched case-insensitively against each type's full name across all
            // extension assemblies.
            var types = from asm in DataModel.ContainerData.ExtensionAssemblies.Assemblies
                        from type in asm.GetTypes()
                        select new { asm, type }
                            into a
                            where toFind.Contains(a.type.FullName, StringComparer.OrdinalIgnoreCase)
                            select a.type;

            return types;
        }

        /// <summary>
        /// Flags passed as the access mask to RegOpenKeyEx. The Wow64 members choose which registry
        /// view is opened.
        /// </summary>
        [Flags]
        private enum RegistryAccess
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKey = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            Wow64_32Key = 0x0200,
            Wow64_64Key = 0x0100,
            Wow64Res = 0x0300,
        }

        private static class NativeMethods
        {
            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int RegOpenKeyEx(RegistryHandle hKey, string subKey, int options, RegistryAccess sam, out RegistryHandle hkResult);

            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int RegQueryValueEx(RegistryHandle hKey, string valueName, IntPtr reserved, out RegistryValueKind type, byte[] data, ref uint count);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern int RegCloseKey(IntPtr hKey);
        }

        /// <summary>
        /// The parameterless constructor owns its handle and is used for the out result of
        /// RegOpenKeyEx, so the opened key is closed through RegCloseKey. The private constructor
        /// passes false, so the predefined root handle is never closed.
        /// </summary>
        private class RegistryHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// The predefined root key handle that the trace messages below call HKLM.
            /// </summary>
            internal static readonly RegistryHandle LocalMachine = new RegistryHandle(new IntPtr(unchecked((int)0x80000002)));

            internal RegistryHandle() : base(true) { }

            RegistryHandle(IntPtr handle)
                : base(false)
            {
                this.SetHandle(handle);
            }

            protected override bool ReleaseHandle()
            {
                return NativeMethods.RegCloseKey(handle) == 0;
            }
        }

        static IEnumerable<string> ReadDescriptorTypes()
        {
            // Both registry views are read and their names merged; Distinct drops a name present
            // in both.
            return (ReadDescriptorTypes(RegistryAccess.Wow64_64Key).Concat(ReadDescriptorTypes(RegistryAccess.Wow64_32Key))).Distinct();
        }

        static IEnumerable<string> ReadDescriptorTypes(RegistryAccess keyType)
        {
            const string keyPath = "Software\\Obrotro\\GroupPolicy";
            RegistryHandle subKey;
            const int error = 0; // ERROR_SUCCESS
            // Only QueryValue access is requested, combined with the view flag passed in.
            var lResult = NativeMethods.RegOpenKeyEx(RegistryHandle.LocalMachine, keyPath, 0, RegistryAccess.QueryValue | keyType, out subKey);
            if (lResult != error)
            {
                Trace.WriteLine("GpoDescriptors.ReadDescriptorTypes: RegOpenKeyEx on HKLM\\Software\\Obrotro\\GroupPolicy returned " + lResult);
                return new string[0];
            }
            if (subKey == null || subKey.IsInvalid)
            {
                Trace.WriteLine("GpoDescriptors.ReadDescriptorTypes: RegOpenKeyEx returned invalid key");
                return new string[0];
            }
            using (subKey)
            {
                uint pcbData = 0;
                RegistryValueKind pType;
                // This first query passes a null buffer, so only the type and required byte count
                // in pcbData come back for sizing.
                lResult = NativeMethods.RegQueryValueEx(subKey, "GpoDescriptors", IntPtr.Zero, out pType, null, ref pcbData);
                if (lResult == 2) // ERROR_FILE_NOT_FOUND
                {
                    Trace.WriteLine("GpoDescriptors.ReadDescriptorTypes: HKLM\\Software\\Obrotro\\GroupPolicy\\GpoDescriptors not found");
                    return new string[0];
                }
                // Only a multi-string value is accepted; any other kind is traced and treated as
                // no names.
                if (pType != RegistryValueKind.MultiString)
                {
                    Trace.WriteLine("GpoDescriptors.ReadDescriptorTypes: RegQueryValueEx on HKLM\\Software\\Obrotro\\GroupPolicy\\GpoDescriptors returned " + lResult);
                    return new string[0];
                }
                byte[] numArray = new byte[pcbData];
                lResult = NativeMethods.RegQueryValueEx(subKey, "GpoDescriptors", IntPtr.Zero, out pType, numArray, ref pcbData);
                if (lResult != error)
                {
                    Trace.WriteLine("GpoDescriptors.ReadDescriptorTypes: RegQueryValueEx on HKLM\\Software\\Obrotro\\GroupPolicy\\GpoDescriptors returned " + lResult);
                    return new string[0];
                }
                // The last 4 bytes are two UTF-16 nulls ending the multi-string. For example,
                // "A\0B\0\0" is 10 bytes; dropping 4 leaves "A\0B", which splits into "A" and "B".
                return (System.Text.Encoding.Unicode.GetString(numArray, 0, numArray.Length - 4)).Split(new char[] { '\0' });
            }
        }

        /// <summary>
        /// This checks only that the key is present, not IsSet, and then casts the stored value to
        /// T.
        /// </summary>
        private static T ValueIfSet<T>(RuntimeDefinedParameterDictionary paramDict, string key, T defaultValue)
        {
            if (!paramDict.ContainsKey(key))
            {
                return defaultValue;
            }

            return (T)paramDict[key].Value;
        }

        private static string GetParameterSet(RuntimeDefinedParameter param)
        {
            // SingleOrDefault throws if a parameter carries more than one ParameterAttribute. An
            // empty set name is treated the same as no attribute.
            var atr = param.Attributes.SingleOrDefault(a => a is ParameterAttribute) as ParameterAttribute;
            return atr != null && !string.IsNullOrEmpty(atr.ParameterSetName) ? atr.ParameterSetName : null;
        }

        /// <summary>
        /// Reflection wraps exceptions thrown by the invoked method in TargetInvocationException.
        /// Rethrowing the inner one means callers, such as the catch in InitializeDefaultDrives,
        /// see the descriptor's own exception type.
        /// </summary>
        private static object Invoke(MethodInfo methodInfo, object descriptor)
        {
            try
            {
                return methodInfo.Invoke(descriptor, null);
            }
            catch (TargetInvocationException tie)
            {
                throw tie.InnerException;
            }
        }

        private static IDictionary<string, Type> _parameterSets;
        private static IEnumerable<Type> _descriptorTypes;
    }
}

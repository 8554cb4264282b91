/*
 * Creates the system object picker, initializes it with one scope entry and the single attribute
 * to fetch, both laid out in unmanaged memory, and shows it. After an accepted dialog,
 * ReadSelections reads the selection list out of the returned data object, and CreateIdentity
 * turns each item into an Identity through its fetched SID. The identity list is emptied at every
 * ShowDialog and filled only on success. The COM objects and unmanaged blocks are released in
 * finally blocks, so an exception still frees them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;

namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Shows the directory object picker for the users and groups of the target computer, its domain
    /// and the global catalog, and gives the chosen accounts as identities.
    /// </summary>
    public class DsIdentityPicker
    {
        /// <summary>
        /// CLSID of the picker's COM class, which is created through Type.GetTypeFromCLSID.
        /// </summary>
        private const string ObjectPickerClassId = "17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7";
        /// <summary>
        /// The only attribute that is fetched, so each selection's first fetched variant holds the
        /// SID as a byte array.
        /// </summary>
        private const string SidAttribute = "objectSid";

        // Scope types: target computer, joined domain (up- and downlevel), enterprise domain, global catalog.
        private const uint ScopeTypeTargetComputer = 0x1;
        /// <summary>
        /// All five scope types are in one flType, so a single scope entry covers them
        /// (cDsScopeInfos = 1).
        /// </summary>
        private const uint ScopeTypes = 0x1 | 0x2 | 0x4 | 0x8 | 0x10;
        private const uint ScopeFlagStartingScope = 0x1;

        // Users, built-in, universal, global and domain local groups; downlevel users, local and global groups.
        private const uint UplevelFilter = 0x2 | 0x4 | 0x10 | 0x20 | 0x40 | 0x80 | 0x100 | 0x200;
        /// <summary>
        /// Downlevel filter flags carry the high bit 0x80000000; combined, these give 0x80000007.
        /// </summary>
        private const uint DownlevelFilter = 0x80000001 | 0x80000002 | 0x80000004;

        /// <summary>
        /// Holds only the last accepted selection and stays empty after a cancel or a failure.
        /// </summary>
        private readonly List<Identity> _identities = new List<Identity>();

        public bool MultiSelect { get; set; }

        public IEnumerable<Identity> Identities
        {
            get { return _identities; }
        }

        /// <summary>
        /// Shows the picker over the owner window; false when the user cancels.
        /// </summary>
        public bool ShowDialog(Window owner)
        {
            _identities.Clear();
            var picker = (IDsObjectPicker)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(ObjectPickerClassId)));
            var scope = new Dsop_SCOPE_INIT_INFO
                            {
                                cbSize = (uint)Marshal.SizeOf(typeof(Dsop_SCOPE_INIT_INFO)),
                                flType = ScopeTypes,
                                flScope = ScopeFlagStartingScope,
                                FilterFlags = new DsopFilterFlags
                                                  {
                                                      Uplevel = new Dsop_UPLEVEL_FILTER_FLAGS { flBothModes = UplevelFilter },
                                                      flDownlevel = DownlevelFilter
                                                  }
                            };
            // Dsop_INIT_INFO refers to the scope entry by pointer, so the structure is copied into
            // unmanaged memory.
            var scopePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Dsop_SCOPE_INIT_INFO)));
            var attributeName = Marshal.StringToHGlobalUni(SidAttribute);
            // A one-element array of string pointers; its slot receives attributeName's address.
            var attributeNames = Marshal.AllocHGlobal(IntPtr.Size);
            IDataObjectInterop data = null;
            try
            {
                // fDeleteOld is false because the block is freshly allocated and holds no earlier
                // structure.
                Marshal.StructureToPtr(scope, scopePtr, false);
                Marshal.WriteIntPtr(attributeNames, attributeName);
                var init = new Dsop_INIT_INFO
                               {
                                   cbSize = (uint)Marshal.SizeOf(typeof(Dsop_INIT_INFO)),
                                   cDsScopeInfos = 1,
                                   aDsScopeInfos = scopePtr,
                                   flOptions = MultiSelect ? (uint)DsopInitInfoFlags.Multiselect : 0,
                                   cAttributesToFetch = 1,
                                   apwzAttributeNames = attributeNames
                               };
                Marshal.ThrowExceptionForHR(picker.Initialize(ref init));

                // A null owner gives IntPtr.Zero, and the dialog then has no owner window.
                var hwnd = owner != null ? new WindowInteropHelper(owner).Handle : IntPtr.Zero;
                var hr = picker.InvokeDialog(hwnd, out data);
                // S_FALSE means the user cancelled; returning here leaves the identity list empty.
                if (hr == HRESULT.S_FALSE || data == null)
                {
                    return false;
                }
                // Any failure HRESULT other than a cancel throws here, and the finally block still
                // runs.
                Marshal.ThrowExceptionForHR(hr);
                ReadSelections(data);
                return true;
            }
            finally
            {
                if (data != null)
                {
                    Marshal.ReleaseComObject(data);
                }
                Marshal.ReleaseComObject(picker);
                // Frees whatever StructureToPtr allocated for the structure's fields before the
                // block itself is freed.
                Marshal.DestroyStructure(scopePtr, typeof(Dsop_SCOPE_INIT_INFO));
                Marshal.FreeHGlobal(scopePtr);
                Marshal.FreeHGlobal(attributeNames);
                Marshal.FreeHGlobal(attributeName);
            }
        }

        private void ReadSelections(IDataObjectInterop data)
        {
            // Asks for the selection list as an HGLOBAL. RegisterClipboardFormat returns the same
            // id for the same name on every call.
            var format = new FORMATETC
                             {
                                 cfFormat = (short)RegisterClipboardFormat(ClipboardFormat.CFSTR_Dsop_DS_SELECTION_LIST),
                                 dwAspect = DVASPECT.DVASPECT_CONTENT,
                                 lindex = -1,
                                 tymed = TYMED.TYMED_HGLOBAL
                             };
            // GetData writes a STGMEDIUM into this block, which is then read back as a managed
            // structure.
            var mediumPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(STGMEDIUM)));
            try
            {
                Marshal.ThrowExceptionForHR(data.GetData(ref format, mediumPtr));
                var medium = (STGMEDIUM)Marshal.PtrToStructure(mediumPtr, typeof(STGMEDIUM));
                var list = GlobalLock(medium.unionmember);
                try
                {
                    // DS_SELECTION_LIST: the item count, the count of fetched attributes, then the items.
                    var count = Marshal.ReadInt32(list);
                    var size = Marshal.SizeOf(typeof(DSSelection));
                    // The items begin after two 32-bit counts, 8 bytes in; item 2, for example,
                    // starts at list + 8 + 2 × size.
                    var first = new IntPtr(list.ToInt64() + 2 * sizeof(uint));
                    for (var i = 0; i < count; i++)
                    {
                        var selection = (DSSelection)Marshal.PtrToStructure(new IntPtr(first.ToInt64() + i * size), typeof(DSSelection));
                        _identities.Add(CreateIdentity(selection));
                    }
                }
                finally
                {
                    // The memory is unlocked before ReleaseStgMedium frees the storage medium.
                    GlobalUnlock(medium.unionmember);
                    ReleaseStgMedium(ref medium);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(mediumPtr);
            }
        }

        private static Identity CreateIdentity(DSSelection selection)
        {
            var sidBytes = (byte[])Marshal.GetObjectForNativeVariant(selection.pvarFetchedAttributes);
            var sid = new SecurityIdentifier(sidBytes, 0);
            string name;
            try
            {
                // Gives DOMAIN\name; a SID that cannot be mapped falls back to the name shown in
                // the picker.
                name = sid.Translate(typeof(NTAccount)).Value;
            }
            catch (IdentityNotMappedException)
            {
                name = selection.pwzName;
            }

            // A group is an item whose class is "group" in any letter case; a local account is one
            // from the target-computer scope (0x1).
            return new Identity(name,
                                sid.Value,
                                "group".Equals(selection.pwzClass, StringComparison.OrdinalIgnoreCase),
                                selection.flScopeType == ScopeTypeTargetComputer);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterClipboardFormat(string format);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);
    }
}

/*
 * Tracks where the install media is by keeping two copies of its location in step: the engine
 * property "DVDRoot" and a "SourceLocation" value under a registry roles key. A folder counts as
 * media only when it holds autorun.exe. IsMediaAvailable prefers DVDRoot and falls back to the
 * registry value, copying that value into DVDRoot when it is valid. On shutdown, error, cancel or
 * pending-reboot events, a valid DVDRoot is written back to the registry. Both locations are read
 * lazily and cached, and an empty cache is read again on the next access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.MediaLocator
{
    [ExtensionInfo(ExtensionType.Location)]
    public class MediaLocatorExtension : VelbeliaExtension, IMediaLocator
    {
        private const string ObrotroRolesKeyDefault = @"HKEY_LOCAL_MACHINE\Software\Obrotro\Roles";
        private const string SourceLocationValueName = "SourceLocation";
        /// <summary>
        /// Null or empty means not yet loaded, so each getter reads its source again on every
        /// access until a non-empty value is cached.
        /// </summary>
        private string _sourceLocation = null;
        private string _dvdRoot = null;
        private string _obrotroRolesKey;
        private IRegistry _registry;

        public MediaLocatorExtension()
        {
            // The registry service is taken from the locator at construction, so it has to be
            // registered by then for the later reads and writes.
            _registry = ServiceLocator.GetService<IRegistry>();
        }
        public override void Initialize()
        {
            // Registers this instance so other code can get it as IMediaLocator through
            // ServiceLocator.
            ServiceLocator.RegisterService(this as IMediaLocator);
        }

        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            switch (eventName)
            {
                case "velbelia_shutdown":
                case "velbelia_error":
                case "user_canceled":
                case "reboot_pending":
                    {
                        // Only a DVDRoot that holds autorun.exe is saved, so a missing or empty
                        // media location never overwrites the stored registry value.
                        if (IsValidMediaLocation(DVDRoot))
                        {
                            // Reading SourceLocation here loads it from the registry when it is
                            // not cached, so the comparison is against the stored value.
                            if (string.IsNullOrEmpty(SourceLocation) || SourceLocation != DVDRoot)
                            {
                                VelbeliaLog.Instance.Write(LogCategory.Verbose, @"[MediaLocator] Updating SourceLocation with the value of [DVDRoot] ({0}).", DVDRoot);
                                SourceLocation = DVDRoot;
                            }
                        }
                        else
                        {
                            VelbeliaLog.Instance.Write(LogCategory.Verbose, @"[MediaLocator] [DVDRoot] ({0}) is not a valid DVD location. Skipping update of SourceLocation.", DVDRoot);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        public bool IsMediaAvailable()
        {
            if (IsValidMediaLocation(DVDRoot))
            {
                return true;
            }
            VelbeliaLog.Instance.Write(LogCategory.Verbose, @"[MediaLocator] [DVDRoot] ({0}) does not refer to valid install media. Checking SourceLocation in the registry.", DVDRoot);
            if (IsValidMediaLocation(SourceLocation))
            {
                VelbeliaLog.Instance.Write(LogCategory.Verbose, @"[MediaLocator] SourceLocation ({0}) is valid. Overriding [DVDRoot].", SourceLocation);
                // The DVDRoot setter also writes the engine property, so other users of "DVDRoot"
                // see the fallback location.
                DVDRoot = SourceLocation;
                return true;
            }
            VelbeliaLog.Instance.Write(LogCategory.Verbose, @"[MediaLocator] SourceLocation ({0}) does not refer to valid install media.", SourceLocation);
            return false;
        }

        public bool IsValidMediaLocation(string path)
        {
            // With an empty path, Path.Combine yields just "autorun.exe", so the check then looks
            // in the current working directory.
            return File.Exists(Path.Combine(path, "autorun.exe"));
        }

        public void StoreMediaLocation(string path)
        {
            // No validation happens here; the first setter updates the engine property and the
            // second persists the path to the registry.
            DVDRoot = path;
            SourceLocation = path;
        }

        private string SourceLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_sourceLocation))
                {
                    _sourceLocation = (string)_registry.GetValue(ObrotroRolesKey, SourceLocationValueName, string.Empty);
                    // A null read is turned into an empty string, so callers never get null.
                    _sourceLocation = _sourceLocation == null ? string.Empty : _sourceLocation;
                }
                return _sourceLocation;
            }
            set
            {
                if (_sourceLocation != value)
                {
                    // The cache changes before the write, so if the write fails or the key is
                    // missing, memory and registry hold different values.
                    _sourceLocation = value;

                    try
                    {
                        // The key is never created here; without it, the value lives only in
                        // memory for this run.
                        if (_registry.KeyExists(ObrotroRolesKey))
                        {
                            _registry.SetValue<string>(ObrotroRolesKey, SourceLocationValueName, value);
                        }
                    }
                    catch (SecurityException)
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Warning, @"[MediaLocator] Failed to save the DVD location to '{0}' due to a security exception.", value);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Warning, @"[MediaLocator] Failed to save the DVD location to '{0}': access was denied.", value);
                    }
                }
            }
        }

        private string DVDRoot
        {
            get
            {
                if (string.IsNullOrEmpty(_dvdRoot))
                {
                    string configuredDvdRoot = string.Empty;
                    // When the property is absent, _dvdRoot stays null and the getter returns an
                    // empty string.
                    if (Engine.PropertyStore.TryGetValue("DVDRoot", out configuredDvdRoot))
                    {
                        try
                        {
                            // A relative value is made absolute against the current directory,
                            // e.g. "media" under C:\setup becomes C:\setup\media, and the full
                            // form is written back to the store.
                            _dvdRoot = Path.GetFullPath(configuredDvdRoot);
                            Engine.PropertyStore["DVDRoot"] = _dvdRoot;
                        }
                        catch
                        {
                            // An invalid path leaves the cache empty, so the property is parsed
                            // again on the next access.
                            _dvdRoot = string.Empty;
                        }
                    }
                }
                return _dvdRoot ?? string.Empty;
            }
            set
            {
                // Setting the same value skips the property-store write.
                if (_dvdRoot != value)
                {
                    _dvdRoot = value;
                    Engine.PropertyStore["DVDRoot"] = value;
                }
            }
        }

        private string ObrotroRolesKey
        {
            get
            {
                // The roles key comes from the engine property "ObrotroRolesKey" when set,
                // otherwise from the built-in HKLM default, and is resolved once.
                if (string.IsNullOrEmpty(_obrotroRolesKey))
                {
                    string value = string.Empty;
                    if (!Engine.PropertyStore.TryGetValue("ObrotroRolesKey", out value))
                    {
                        value = ObrotroRolesKeyDefault;
                    }
                    _obrotroRolesKey = value;
                }
                return _obrotroRolesKey;
            }
        }
    }
}

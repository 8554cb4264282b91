using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Utilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing
{
    /// <summary>
    /// ICAFile facilitates reading and writing values into an ICA file, specified as a series of sections and values.
    /// Direct use of ICA files should be strongly discouraged, in favor of use of setParameter/getParameter in appropriate subclasses of LaunchParameterSource and FarmSource.
    /// </summary>
    public sealed class ICAFile
    {
        /// <summary>
        /// The Encoding for UTF-8.
        /// The .NET UTF8Encoding class by default prepends an initial BOM, but this is undesirable for our use.
        /// This Encoding is equivalent to UTF-8, but without the BOM, and with throwOnInvalid = false for backwards compatibility.
        /// </summary>
        private static readonly Encoding utf8Encoding = new UTF8Encoding(false);

        /// <summary>
        /// The Encoding for strict ASCII.
        /// All references are strict ASCII, and all parameters are validated to be ASCII-only.
        /// </summary>
        private static readonly Encoding asciiEncoding = new ASCIIEncoding();

        /// <summary>
        /// Map from integer bytes to the hex digit.  Used to convert passwords to and from the obfuscated encoding.
        /// </summary>
        private static readonly byte[] nybbleToHexChar = new byte[]
        {
            0x30, // '0'
            0x31, // '1'
            0x32, // '2'
            0x33, // '3'
            0x34, // '4'
            0x35, // '5'
            0x36, // '6'
            0x37, // '7'
            0x38, // '8'
            0x39, // '9'
            0x61, // 'a'
            0x62, // 'b'
            0x63, // 'c'
            0x64, // 'd'
            0x65, // 'e'
            0x66, // 'f'
        };

        /// <summary>
        /// The chunk size that should be used for Long Command Line extended ICA params.
        /// </summary>
        private const int ICA_LONG_COMMAND_LINE_CHUNK_SIZE = 224;

        /// <summary>
        /// The maximum number of instances of Long Command Line extended ICA params that we will ever normally use.
        /// </summary>
        private const int LONG_COMMAND_LINE_MAX_INSTANCES = 1001;

        /// <summary>
        /// The tag that can, in a NFUSE-format legacy template ICA file, identify the name of the application.
        /// If encountered in a template ICA file, it will be treated as being under the Application section instead.
        /// </summary>
        private const string TAG_NFUSE_APPNAME = "[NFuse_AppName]";

        /// <summary>
        /// The tag_prefix that, in a NFUSE-format legacy template ICA file, are invalid ICA file section names.
        /// If encountered in a template ICA file, the following section will be silently ignored.
        /// </summary>
        private const string TAG_NFUSE_PREFIX = "[NFuse_";

        /// <summary>
        /// The sections of this ICA file, each mapping value names to values.
        /// </summary>
        private readonly SortedDictionary<string, SortedDictionary<string, string>> sections = new SortedDictionary<string, SortedDictionary<string, string>>();

        /// <summary>
        /// An empty ICA file.
        /// </summary>
        public ICAFile()
        {
        }

        /// <summary>
        /// ICA file copy-constructor.
        /// </summary>
        public ICAFile(ICAFile src)
        {
            // The copy gets its own inner dictionaries, so later setValue or removeValue calls on
            // either file never affect the other. A null source throws ArgumentException rather
            // than ArgumentNullException.
            if (src == null)
            {
                throw new ArgumentException("ICAFile ctor cannot take null param");
            }

            var nsections = sections;
            foreach (var entry in src.sections)
            {
                var section = new SortedDictionary<string, string>(entry.Value);
                nsections.Add(entry.Key, section);
            }
        }

        /// <summary>
        /// Read an ICA file from the specified reader.
        /// </summary>
        /// <param name="reader">The reader to read from, with UTF-8 encoding.  The caller is responsible for closing.</param>
        /// <param name="isLegacyTemplateFormat">If true, the file is in the legacy NFUSE template ICA format.  Such files tend to contain special fields beginning with "[NFUSE_" and unexpanded placeholders of the form %_ABC_%.</param>
        /// <returns>An in-memory ICAFile representing the contents of the stream.</returns>
        /// <exception cref="IOException">If the stream is malformed.</exception>
        public static ICAFile fromReader(TextReader reader, bool isLegacyTemplateFormat)
        {
            // Lines are trimmed, and blank and ';' lines are skipped. Any name/value line seen
            // before the first section header is dropped, because currentSection is still null. A
            // malformed header throws IOException with the 1-based physical line number, which
            // also counts skipped lines.
            var ica = new ICAFile();
            string currentSection = null;
            long lineNumber = 0;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                lineNumber++;

                // Blank lines and ';' comments are to be ignored
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }

                // Check for section header
                if (line.StartsWith("[") && !(isLegacyTemplateFormat && line.StartsWith(TAG_NFUSE_PREFIX) && line != TAG_NFUSE_APPNAME))
                {
                    // The header name runs from after '[' to the last ']', and anything after that
                    // ']' is ignored. A line with no ']', such as "[Foo", gives -1 here and is
                    // rejected.
                    var endLeft = line.LastIndexOf(']');
                    if (endLeft < 1)
                    {
                        throw new IOException("ICA file invalid (line " + lineNumber + ")");
                    }
                    currentSection = line.Substring(1, endLeft - 1);

                    // The literal "[NFuse_AppName]" line is mapped onto the Application section.
                    if (isLegacyTemplateFormat && (TAG_NFUSE_APPNAME == currentSection || TAG_NFUSE_APPNAME == line))
                    {
                        currentSection = ICAConstants.SECTION_APPLICATION;
                    }
                    else if (currentSection == ica.getAppName())
                    {
                        // A header matching the single [AppServers] entry already read is folded
                        // into Application. This only happens when [AppServers] comes earlier in
                        // the file, which is the order ToString writes.
                        currentSection = ICAConstants.SECTION_APPLICATION;
                    }

                    continue;
                }

                // Parse the param name and value
                string name;
                string value;
                // Only the first '=' splits the line, so values may contain '='. A line without
                // '=' becomes a name with an empty value. Both parts are trimmed, so surrounding
                // spaces never survive a round trip. In legacy mode, "[NFuse_" lines that were not
                // taken as headers also arrive here: the whole line becomes the name, and the
                // check below discards it, leaving the current section unchanged.
                var sep = line.IndexOf('=');
                if (sep >= 0)
                {
                    name = line.Substring(0, sep).Trim();
                    value = line.Substring(sep + 1).Trim();
                }
                else
                {
                    name = line;
                    value = "";
                }

                // Skip legacy NFuse placeholder settings
                if (isLegacyTemplateFormat && (name.IndexOf(TAG_NFUSE_PREFIX) >= 0 || value.IndexOf(TAG_NFUSE_PREFIX) >= 0))
                {
                    continue;
                }

                // And just store the value
                if (currentSection != null)
                {
                    // setValue validates again and throws ArgumentException, not IOException, for
                    // a name it rejects, such as "a[b=c". It also redirects the app-name section
                    // to Application.
                    ica.setValue(currentSection, name, value);
                }
            }

            return ica;
        }

        /// <summary>
        /// Get the encoding name of this ICA file.  This will either be stored in the explicit [encoding] section, or default to EncodingNameConverter.IcaEncIso88591.
        /// </summary>
        /// <returns>The encoding name of this ICA file.  It follows ICA cross-encoding conventions and not Java conventions.</returns>
        public string getICAEncoding()
        {
            // getBytes relies on this value, so this one key decides how the whole file is
            // serialized.
            var value = getValue(ICAConstants.SECTION_ENCODING, ICAConstants.VALNAME_INPUTENCODING);
            return value ?? EncodingNameConverter.IcaEncIso88591;
        }

        /// <summary>
        /// Set the encoding name of this ICA file.  This will be stored in the [encoding] section.
        /// </summary>
        /// <param name="value">The encoding name to set.  It must follow the ICA cross-encoding conventions and not Java conventions.</param>
        public void setICAEncoding(String value)
        {
            if (value == null)
            {
                throw new ArgumentException("ICAFile encoding must be non-null");
            }
            setValue(ICAConstants.SECTION_ENCODING, ICAConstants.VALNAME_INPUTENCODING, value);
        }

        /// <summary>
        /// Get the encoding of this ICA file as a System.Text.Encoding; see getICAEncoding() for details.
        /// </summary>
        /// <returns>The encoding of this ICA file as a System.Text.Encoding; see getICAEncoding() for details.</returns>
        public Encoding getEncoding()
        {
            return EncodingNameConverter.ICAtoEncoding(getICAEncoding());
        }

        /// <summary>
        /// Get the IANA name of the encoding of this ICA file as a .NET Encoding.EncodingName; see getICAEncoding() for details.
        /// At the time of this implementation, the IANA name is the same as the Encoding.WebName, if the Encoding has a Web name.  However, this is neither clearly documented nor part of the API contract, and so this method and its caller are effectively separated and its use may be deprecated.
        /// </summary>
        /// <returns>The IANA encoding name of this ICA file.</returns>
        public string getIANAEncoding()
        {
            return EncodingNameConverter.ICAtoIANA(getICAEncoding());
        }

        /// <summary>
        /// Get the name of the launched application, or null if this ICA file is in Preview mode or is not launching an application.
        /// </summary>
        /// <returns>The name of the launched application, or null if this ICA file is in Preview mode or is not launching an application.</returns>
        public string getAppName()
        {
            SortedDictionary<string, string> appServers;
            // The application name is the key of the only entry in [AppServers]. With zero or
            // several entries there is no app name, which also turns off app-name redirection in
            // getValue, setValue and ToString.
            if (sections.TryGetValue(ICAConstants.SECTION_APPSERVERS, out appServers))
            {
                if (appServers.Count == 1)
                {
                    return appServers.Keys.FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// Set the name of the launched application, removing the [Application] section and overwriting [SECTION_APPSERVERS].
        /// </summary>
        /// <param name="name">The name of the launched application.  Cannot be null, empty, or the reserved keyword "Application".</param>
        public void setAppName(String name)
        {
            // "Application" always counts as an app section, so without this check the early
            // return below would accept it and leave no app name set.
            if (name == ICAConstants.SECTION_APPLICATION)
            {
                throw new ArgumentException("The application name " + ICAConstants.SECTION_APPLICATION + " is reserved.");
            }
            // The name is checked both ways because it becomes an [AppServers] key and is also
            // written as a section header by ToString.
            ICAFile.validateSectionName(name);
            ICAFile.validateValueName(name);

            // Setting the current name again returns early and keeps the Application values. Any
            // other name clears both sections first, so [AppServers] ends up with exactly one
            // entry and earlier application values are dropped.
            if (isAppSection(name))
            {
                return;
            }

            // Clear the application name
            removeSection(ICAConstants.SECTION_APPSERVERS);

            // Clear the application section
            removeSection(ICAConstants.SECTION_APPLICATION);

            // Set the appropriate values
            setValue(ICAConstants.SECTION_APPSERVERS, name, "");
        }

        /// <summary>
        /// Get the value associated with a key in a specified section.
        /// </summary>
        /// <param name="section">The section to read from, either a literal section, or the application name (as provided by setAppName()).</param>
        /// <param name="name">The value name to read.</param>
        /// <returns>The value associated with that key and section, or null if there is no such value.</returns>
        public string getValue(string section, string name)
        {
            // Both "Application" and the current app name read the Application section. Returns
            // null when either the section or the name is absent.
            var targetSection = isAppSection(section) ? ICAConstants.SECTION_APPLICATION : section;

            var sectionValues = sections.GetOrDefault(targetSection);
            var value = sectionValues != null ? sectionValues.GetOrDefault(name) : null;

            return value;
        }

        /// <summary>
        /// Set the value associated with a key in a specified section, creating the section if necessary.
        /// </summary>
        /// <param name="section">The section to write to, either a literal section, or the application name (as provided by setAppName()).</param>
        /// <param name="name">The value name to write.</param>
        /// <param name="value">The value to write.</param>
        public void setValue(string section, string name, string value)
        {
            // A null value is stored as the empty string. Validation checks the section name as
            // passed, before any redirection.
            value = value ?? "";

            validateSectionName(section);
            validateValueName(name);
            validateValue(value);

            var targetSection = isAppSection(section) ? ICAConstants.SECTION_APPLICATION : section;

            // The section is created on first write, and an existing value under the same name is
            // overwritten.
            var entries = sections.GetOrCreate(
                targetSection,
                () => new SortedDictionary<string, string>());

            entries[name] = value;
        }

        /// <summary>
        /// Remove the value associated with a key in a specified section, removing the entire section if it is now empty.
        /// </summary>
        /// <param name="section">The section to write to.</param>
        /// <param name="name">The value name to remove.</param>
        public void removeValue(string section, string name)
        {
            // Unlike getValue and setValue, the section name is used literally, so passing the app
            // name does not reach the Application section.
            validateSectionName(section);
            validateValueName(name);

            var entries = sections.GetOrDefault(section);
            if (entries != null)
            {
                entries.Remove(name);
                // Dropping an emptied section keeps ToString from writing a header with no
                // entries.
                if (entries.Count == 0)
                {
                    sections.Remove(section);
                }
            }
        }

        /// <summary>
        /// Remove an entire section.
        /// </summary>
        /// <param name="section">The section to remove.</param>
        public void removeSection(string section)
        {
            // Also literal, with no app-name redirection. Removing an absent section does nothing.
            validateSectionName(section);
            sections.Remove(section);
        }

        /// <summary>
        /// Inspects an ICAFile section and returns the configured AudioQuality setting.
        /// </summary>
        /// <param name="section">The ICAFile section to inspect; may be the Application section or any other section.  Cannot be null.</param>
        /// <returns>The AudioQuality setting specified by that section, or null if that section doesn't specify an audio quality.</returns>
        private static AudioQuality getAudioQuality(IDictionary<string, string> section)
        {
            // An audio bandwidth limit takes precedence. ClientAudio is consulted only when no
            // quality is parsed from the limit, and only its off value maps to OFF; any other
            // value yields null.
            var strAudioBandwidthLimit = section.GetOrDefault(ICAConstants.VALNAME_AUDIO_BANDWIDTH_LIMIT);
            var ret = AudioQuality.fromICAString(strAudioBandwidthLimit);
            if (ret == null)
            {
                // Fall back to the client audio setting
                var clientAudio = section.GetOrDefault(ICAConstants.VALNAME_CLIENT_AUDIO);
                if (ICAConstants.VALUE_OFF == clientAudio)
                {
                    ret = AudioQuality.OFF;
                }
            }
            return ret;
        }

        /// <summary>
        /// Implementation for convertToLaunchOverride. Applies a single ICAFile section to a LaunchOverride.  No effect if the section is null.
        /// </summary>
        /// <param name="launchOverride">The LaunchOverride to apply the settings to.</param>
        /// <param name="section">The ICAFile section to read known Launch Override values from.  May be null.</param>
        private static void applySettings(LaunchOverride launchOverride, IDictionary<string, string> section)
        {
            // Only keys present in the section are applied, so absent keys leave the override's
            // values untouched. On/off values go through ICAConstants.parseOnOff.
            if (section == null)
            {
                return;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_DESIRED_COLOR))
            {
                var colorDepth =
                    ColorDepth.fromICAString(section.GetOrDefault(ICAConstants.VALNAME_DESIRED_COLOR));
                launchOverride.ColorDepth = colorDepth;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_ENCRYPTION_SESSION_LEVEL))
            {
                var encryptionLevel =
                    EncryptionLevel.fromICAString(section.GetOrDefault(ICAConstants.VALNAME_ENCRYPTION_SESSION_LEVEL));
                launchOverride.EncryptionLevel = encryptionLevel;
            }

            // Applied only when a quality was found, so a section without audio keys leaves the
            // audio setting unchanged.
            var audioQuality = getAudioQuality(section);
            if (audioQuality != null)
            {
                launchOverride.AudioQuality = audioQuality;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_SPECIAL_FOLDER_REDIRECTION))
            {
                var on = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_SPECIAL_FOLDER_REDIRECTION));
                launchOverride.SpecialFolderRedirectionEnabled = on;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_VIRTUAL_COM_PORT))
            {
                var on = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_VIRTUAL_COM_PORT));
                launchOverride.VirtualCOMPortEnabled = on;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_COM_ALLOWED))
            {
                var on = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_COM_ALLOWED));
                launchOverride.COMPortMappingEnabled = on;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_CPM_ALLOWED))
            {
                var on = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_CPM_ALLOWED));
                launchOverride.ClientPrinterPortMapping = on;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_VSL_ALLOWED))
            {
                var on = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_VSL_ALLOWED));
                launchOverride.ClientPrinterSpooling = on;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_TWI_DISABLE_SESSION_SHARING))
            {
                var on =
                    ICAConstants.parseOnOff(
                        section.GetOrDefault(ICAConstants.VALNAME_TWI_DISABLE_SESSION_SHARING));
                launchOverride.TWIDisableSessionSharing = on;
            }

            if (section.ContainsKey(ICAConstants.VALNAME_ENABLE_SESSION_SHARING))
            {
                var on = ICAConstants.parseOnOff(section.GetOrDefault(ICAConstants.VALNAME_ENABLE_SESSION_SHARING));
                launchOverride.EnableSessionSharing = on;
            }

        }

        /// <summary>
        /// Converts a best-effort ICAFile specification of an application launch into a more strict LaunchOverride.
        /// </summary>
        /// <param name="appId">The ResourceId of the application to launch.  Cannot be null.</param>
        /// <returns>The new LaunchOverride constructed from this ICAFile.</returns>
        public LaunchOverride convertToLaunchOverride(string appId)
        {
            if (appId == null)
            {
                throw new ArgumentException("appId cannot be null");
            }
            var ret = new LaunchOverride();

            // Apply the resource-specific section first
            var appSection = sections.GetOrDefault(appId);
            applySettings(ret, appSection);

            // Then the Application section, since that is intended to take precedence
            var overrideSection = sections.GetOrDefault(ICAConstants.SECTION_APPLICATION);
            if (overrideSection != null)
            {
                applySettings(ret, overrideSection);
            }

            return ret;
        }

        /// <summary>
        /// Apply another ICAFile as an override of this one.  WFCLIENT and Application sections will each be overridden.  Any other sections with matching names will likewise be overridden.  Other sections remain unmodified.
        /// </summary>
        /// <param name="overrideFile">The ICAFile to override this one.  Can be null.</param>
        public void overrideWith(ICAFile overrideFile)
        {
            // A null override leaves this file unchanged.
            if (overrideFile == null)
            {
                return; // No-op
            }

            // Application entries are copied first through this file's setValue, so they land in
            // this file's Application section whatever its app name is.
            if (overrideFile.sections.ContainsKey(ICAConstants.SECTION_APPLICATION))
            {
                var section = (IDictionary<string, string>)overrideFile.sections.GetOrDefault(
                    ICAConstants.SECTION_APPLICATION);
                foreach (var entry in section)
                {
                    var name = entry.Key;
                    var value = overrideFile.getValue(ICAConstants.SECTION_APPLICATION, name);
                    setValue(ICAConstants.SECTION_APPLICATION, name, value);
                }
            }

            foreach (var entry in overrideFile.sections)
            {
                var sectionName = entry.Key;
                // Application was merged above, so it is skipped here.
                if (sectionName == ICAConstants.SECTION_APPLICATION)
                {
                    continue;
                }
                var section = (IDictionary<string, string>)overrideFile.sections.GetOrDefault(sectionName);
                foreach (var subentry in section)
                {
                    var name = subentry.Key;
                    var value = overrideFile.getValue(sectionName, name);

                    // Don't set [AppServers] Application=appXyz overrides; we shouldn't overwrite an actual resource ID here
                    if (sectionName == ICAConstants.SECTION_APPSERVERS && name == overrideFile.getAppName())
                    {
                        continue;
                    }

                    // This file's setValue redirects a section named after this file's app name
                    // into its Application section. Other sections are created or merged key by
                    // key and are never removed.
                    setValue(sectionName, name, value);
                }
            }
        }

        /// <summary>
        /// Convert to an ICA-syntax string representation of this ICA file.
        /// </summary>
        /// <returns>The string representation of this ICA file.</returns>
        public override String ToString()
        {
            // The order is fixed: encoding, WFClient and AppServers first, then the Application
            // section under the app name as its header, then all remaining sections in sorted
            // order. AppServers comes before the app section so that fromReader can fold it back
            // into Application.
            var result = new StringBuilder();
            writeSection(result, ICAConstants.SECTION_ENCODING, sections.GetOrDefault(ICAConstants.SECTION_ENCODING));
            writeSection(result, ICAConstants.SECTION_WFCLIENT, sections.GetOrDefault(ICAConstants.SECTION_WFCLIENT));
            writeSection(result, ICAConstants.SECTION_APPSERVERS, sections.GetOrDefault(ICAConstants.SECTION_APPSERVERS));
            // With no app name the header is null and writeSection skips it, so Application values
            // are left out of the output entirely.
            writeSection(result, getAppName(), sections.GetOrDefault(ICAConstants.SECTION_APPLICATION));
            foreach (var entry in sections)
            {
                var name = entry.Key;
                // isKnownSection also covers Application and the app-name section, so neither is
                // written a second time here.
                if (!isKnownSection(name))
                {
                    writeSection(result, name, entry.Value);
                }
            }


            return result.ToString();
        }

        /// <summary>
        /// Converts the whole Ica file to a byte array in the encoding of the file.
        /// </summary>
        /// <returns>The contents of this ICA file, encoded in its own encoding.</returns>
        public byte[] getBytes()
        {
            // Uses the encoding named in this file's own encoding section, falling back as
            // described in getICAEncoding.
            return getEncoding().GetBytes(ToString());
        }

        /// <summary>
        /// Converts a plain-text "Application" section password into a value suitable for storing in an ICA file (the "Password" key).
        /// This is required for full launches with Appliance; otherwise the password will be empty.
        /// </summary>
        /// <param name="input">The cleartext value to scramble.  Scrambling an empty string returns the empty string.</param>
        /// <returns>That value scrambled in a fixed pseudorandom fashion, unless the input string was empty, in which case it returns the empty string.</returns>
        public static string scramblePassword(string input)
        {
            // The output layout, in hex characters, is 4 for the length plus one, 2 for the key,
            // then 2 per input character. For "ab" that is "0003", the key and two encoded bytes,
            // 10 characters in all. Only the low 8 bits of each character are encoded, and a null
            // input throws.
            char inputLen = (char)((short)input.Length);

            // The key comes from the clock, so the same password scrambles differently between
            // calls. It is stored in the output so that unscramblePassword can recover it. A zero
            // key is replaced by a fixed nonzero one.
            byte key = (byte)(TimeUtilities.CurrentTimeMillis() % (long)256);
            if (key == (byte)0)
                key = (byte)0x42;

            byte[] chars = new byte[(inputLen + 1 + 2) * 2];

            // Prepend the length
            shortToHexString((byte)(short)(inputLen + 1), chars, 0);

            // Prepend the key
            byteToHexString(key, chars, 4);

            // Set the initial value to the empty string
            byte ref_char = (byte)0;

            // Encode the first byte, if possible:
            if (inputLen > 0)
            {
                // The first byte is mixed with key OR 0x43. Each later byte is mixed with the
                // previous encoded byte and the key, so decoding must run left to right.
                ref_char = (byte)((byte)input[0] ^ (key | 0x43));
                byteToHexString(ref_char, chars, 6);
            }

            // Encode the rest, if possible
            for (int i = 1; i < inputLen; i++)
            {
                ref_char = (byte)((byte)input[i] ^ (ref_char ^ (byte)key));
                byteToHexString(ref_char, chars, 6 + (i * 2));
            }

            // Decode as ASCII
            return ICAFile.asciiEncoding.GetString(chars);
        }

        /// <summary>
        /// Converts the value of the "Password" key of an ICA file into a plaintext value.
        /// </summary>
        /// <param name="input">The ICA file "Password" key value to descramble.  Must not be null.</param>
        /// <returns>If the ICA file value is valid, the cleartext encoded in it.  If there is no value or the value is invalid, the empty string.</returns>
        public static string unscramblePassword(string input)
        {
            try
            {
                short inputLen = (short)input.Length;
                // The minimum is 8 hex characters: 4 for the length, 2 for the key and at least
                // one encoded byte.
                if (inputLen < 2 * (2 + 1 + 1)) // In hex characters
                {
                    // String too short - something's wrong!
                    return "";
                }

                // Get the length value
                int strLen = Convert.ToInt32(input.Substring(0, 4), 16) - 1;
                // strLen above undoes the plus-one that scramblePassword writes into the header.
                byte key = Convert.ToByte(input.Substring(4, 2), 16);

                if (strLen <= 0)
                {
                    // Must have at least one character decoded, so this isn't a valid file
                    return "";
                }

                if ((inputLen - 6) < strLen)
                {
                    strLen = (inputLen - 6) / 2;
                }

                byte[] chars = new byte[strLen];

                // Handle the first character:
                byte ref_char = Convert.ToByte(input.Substring(6, 2), 16);
                // ref_char carries the previous encoded byte, not the decoded one, mirroring the
                // chaining in scramblePassword.
                chars[0] = (byte)(ref_char ^ (key | (int)0x43));

                // Handle the rest of the characters:
                int pos = 1;
                int charLoc = 8;
                while (pos < strLen)
                {
                    byte nextValue = Convert.ToByte(input.Substring(charLoc, 2), 16);
                    chars[pos] = (byte)(nextValue ^ (ref_char ^ key));
                    ref_char = nextValue;
                    pos++;
                    charLoc += 2;
                }

                return ICAFile.asciiEncoding.GetString(chars);
            }
            catch (Exception e)
            {
                // Out-of-range substrings (ArgumentOutOfRangeException is an ArgumentException),
                // bad hex digits and overflow are traced and yield "". Anything else propagates,
                // including the NullReferenceException from a null input.
                if (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    WingTraceHelper.LaunchTracer.WriteError("obrotroUnscramble: exception={0}", e);
                    return "";
                }
                throw;
            }
        }

        /// <summary>
        /// Inspects the application section of this ICAFile, and returns the combined Long Command Line for the configured launch parameter.
        /// </summary>
        /// <returns>The long command line for the configured launch parameter, or null if it is not configured.</returns>
        public string getLongCommandLine()
        {
            // The base value holds the first chunk, and suffixes 000 to 999 hold the rest.
            // Concatenation stops at the first missing suffix, so a gap hides later chunks.
            // Without the base value the result is null, even if suffixed entries exist.
            var result = getValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LONG_COMMAND_LINE);
            if (result != null)
            {
                for (int i = 0; i <= 999; i++)
                {
                    var nextEntryName = getLongCommandLineValueName(i);
                    var nextEntry = getValue(ICAConstants.SECTION_APPLICATION, nextEntryName);
                    if (nextEntry == null)
                    {
                        break;
                    }
                    result += nextEntry;
                }
            }
            return result;
        }

        /// <summary>
        /// Modifies the application section of this ICAFile, and set the combined Long Command Line for the configured launch parameter.  Can be used to set as well as clear.
        /// </summary>
        /// <param name="commandLine">The command line to store in the ICAFile.  If null, will simply clear the parameter.  May not exceed a few hundred KB after UTF-8 encoding, due to implementation limits.</param>
        public void setLongCommandLine(string commandLine)
        {
            // Clearing first stops leftover chunks from an earlier, longer value being appended on
            // read.
            clearLongCommandLine();
            if (commandLine == null)
            {
                // setValue turns null into "", so the base value stays present but empty, and
                // getLongCommandLine then returns "" rather than null.
                setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LONG_COMMAND_LINE, commandLine);
                return;
            }

            // For example, 500 ASCII characters split into 224, 224 and 52 bytes, stored under the
            // base name, 000 and 001. An empty string gives no chunks, so nothing is written and
            // getLongCommandLine then returns null.
            var chunks = chunkByUtf8Bytes(commandLine, ICAFile.ICA_LONG_COMMAND_LINE_CHUNK_SIZE);
            // 1001 is the base name plus the 1000 suffixes 000 to 999, which allows at most 1001 ×
            // 224 = 224,224 UTF-8 bytes.
            if (chunks.Length > LONG_COMMAND_LINE_MAX_INSTANCES)
            {
                throw new ArgumentException("commandLine exceeded the maximum permitted length");
            }

            for (int i = 0; i < chunks.Length; i++)
            {
                string entryName = ICAConstants.VALNAME_LONG_COMMAND_LINE;
                if (i > 0)
                {
                    // Chunk i goes under suffix i-1 because chunk 0 takes the unsuffixed name.
                    entryName = getLongCommandLineValueName(i - 1);
                }
                var commandLinePart = chunks[i];
                setValue(ICAConstants.SECTION_APPLICATION, entryName, commandLinePart);
            }
        }

        /// <summary>
        /// Splits a string into parts at character boundaries, each at most maxBytes long after UTF-8 encoding.
        /// </summary>
        private static string[] chunkByUtf8Bytes(string s, int maxBytes)
        {
            var result = new List<string>();
            var chars = s.ToCharArray();
            int start = 0;
            int bytes = 0;
            int i = 0;
            while (i < chars.Length)
            {
                // A surrogate pair is measured and kept as one unit, so a chunk boundary never
                // splits it. A lone surrogate counts as a single char.
                int len = (char.IsHighSurrogate(chars[i]) && i + 1 < chars.Length && char.IsLowSurrogate(chars[i + 1])) ? 2 : 1;
                int n = ICAFile.utf8Encoding.GetByteCount(chars, i, len);
                // The i > start test keeps every chunk non-empty: a single unit larger than
                // maxBytes still gets a chunk of its own.
                if (bytes + n > maxBytes && i > start)
                {
                    result.Add(new string(chars, start, i - start));
                    start = i;
                    bytes = 0;
                }
                bytes += n;
                i += len;
            }
            // Flushes the last partial chunk. An empty input yields an empty array.
            if (i > start)
            {
                result.Add(new string(chars, start, i - start));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Resets the LongCommandLine ICAFile parameter to empty, to recreate it without exceeding the ICA_LONG_COMMAND_LINE_CHUNK_SIZE chunk size.
        /// </summary>
        private void clearLongCommandLine()
        {
            removeValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LONG_COMMAND_LINE);
            // All 1000 suffixes are removed whatever the current count, since removing an absent
            // value does nothing.
            for (int i = 0; i <= 999; i++)
            {
                var nextEntryName = getLongCommandLineValueName(i);
                removeValue(ICAConstants.SECTION_APPLICATION, nextEntryName);
            }
        }

        /// <summary>
        /// Gets the name of the "wfica.exe" command line parameter name for the specified chunk index.
        /// </summary>
        /// <param name="idx">The index of the chunk to get.  Must be in the range 0 to 999 inclusive.</param>
        /// <returns>The name of the "wfica.exe" command line parameter name for the specified chunk index.</returns>
        private static string getLongCommandLineValueName(int idx)
        {
            // 7 becomes "007". Indexes above 999 would give four digits, which getLongCommandLine
            // never reads.
            var suffix = idx.ToString().PadLeft(3, '0');
            return ICAConstants.VALNAME_LONG_COMMAND_LINE + suffix;
        }

        /// <summary>
        /// Utility method for toString - write a single section of an ICA file into a StringBuilder as needed.
        /// </summary>
        /// <param name="result">The builder to write to.</param>
        /// <param name="sectionName">The name of the section to write.</param>
        /// <param name="section">The contents of the section, or null if that section is undefined.</param>
        private static void writeSection(StringBuilder result, string sectionName, SortedDictionary<string, string> section)
        {
            // An empty section still gets its header and a trailing blank line; only a null
            // section or a null or empty name writes nothing. Lines end in CRLF.
            if (section == null || string.IsNullOrEmpty(sectionName))
            {
                return;
            }

            result.Append("[");
            result.Append(sectionName);
            result.Append("]\r\n");

            foreach (var entry in section)
            {
                result.Append(entry.Key);
                result.Append("=");
                result.Append(entry.Value);
                result.Append("\r\n");
            }
            result.Append("\r\n");
        }

        /// <summary>
        /// A quick little utility to determine if a section is a Known Reserved Section In An ICAFile.
        /// </summary>
        /// <param name="section">The section name to test.</param>
        /// <returns>True if and only if the sectionName is well-known and treated specially, as opposed to an application name or an unrecognized section name.</returns>
        private bool isKnownSection(string section)
        {
            return ICAConstants.SECTION_ENCODING       == section
                || ICAConstants.SECTION_WFCLIENT       == section
                || ICAConstants.SECTION_APPSERVERS     == section
                || isAppSection(section);
        }

        /// <summary>
        /// A quick little utility to determine if a section is a Application section.
        /// </summary>
        /// <param name="section">The section name to test.</param>
        /// <returns>True if and only if the sectionName should be redirected to the [Application] section or the current Application Name.</returns>
        private bool isAppSection(string section)
        {
            if (ICAConstants.SECTION_APPLICATION == section)
            {
                return true;
            }

            // The result depends on the current [AppServers] content, so changing the app name
            // changes which section name maps to Application.
            var appName = getAppName();
            return appName != null && appName == section;
        }

        /// <summary>
        /// Validates that a section name is legal and well-formed.
        /// </summary>
        /// <param name="section">The section name to validate.</param>
        /// <exception cref="ArgumentException">If the section name is not legal and well-formed, meaning one of the following:
        /// <list type="bullet">
        /// <item>It is null or empty;</item>
        /// <item>It contains a newline (since the section name is written out on its own line).</item>
        /// <item>It contains square brackets</item>
        /// <item>It contains a NULL character</item>
        /// </list>
        /// </exception>
        private static void validateSectionName(string section)
        {
            if (section == null)
            {
                throw new ArgumentException("Section names must be non-null");
            }
            if (section.Length == 0)
            {
                throw new ArgumentException("Section names must be non-empty");
            }
            if (containsNewline(section))
            {
                throw new ArgumentException("Section names must not contain newline characters");
            }
            if (section.IndexOf('[') >= 0 || section.IndexOf(']') >= 0)
            {
                throw new ArgumentException("Section names must not contain [ or ] characters");
            }
            if (section.IndexOf('\0') >= 0)
            {
                throw new ArgumentException("Section names must not contain null characters");
            }
        }

        /// <summary>
        /// Validates that a value name is legal and well-formed.
        /// </summary>
        /// <param name="name">The value name to validate.</param>
        /// <exception cref="ArgumentException">If the value name is not legal and well-formed, meaning one of the following:
        /// <list type="bullet">
        /// <item>It is null or empty;</item>
        /// <item>It contains a newline (since the value name is written out on its own line).</item>
        /// <item>It contains square brackets (since it can be confused for a section name).</item>
        /// <item>It contains the '=' sign</item>
        /// <item>It contains a NULL character</item>
        /// </list>
        /// </exception>
        private static void validateValueName(string name)
        {
            if (name == null)
            {
                throw new ArgumentException("Value names must be non-null");
            }
            if (name.Length == 0)
            {
                throw new ArgumentException("Value names must be non-empty");
            }
            if (containsNewline(name))
            {
                throw new ArgumentException("Value names must not contain newline characters");
            }
            if (name.IndexOf('[') >= 0 || name.IndexOf(']') >= 0)
            {
                throw new ArgumentException("Value names must not contain [ or ] characters");
            }
            // fromReader splits at the first '=', so names cannot hold one. Values may still
            // contain '=' and brackets.
            if (name.IndexOf('=') >= 0)
            {
                throw new ArgumentException("Value names must not contain the = character");
            }
            if (name.IndexOf('\0') >= 0)
            {
                throw new ArgumentException("Value names must not contain null characters");
            }
        }

        /// <summary>
        /// Validates that a value is legal and well-formed.
        /// </summary>
        /// <param name="value">The value string to validate.</param>
        /// <exception cref="ArgumentException">If the value is not legal and well-formed, meaning one of the following:
        /// <list type="bullet">
        /// <item>It is null.</item>
        /// <item>It contains a newline (since the newline is the only way to end a value).</item>
        /// <item>It contains a NULL character</item>
        /// </list>
        /// </exception>
        private static void validateValue(string value)
        {
            if (value == null)
            {
                throw new ArgumentException("Values must be non-null");
            }
            if (containsNewline(value))
            {
                throw new ArgumentException("Values must not contain newline characters");
            }
            if (value.IndexOf('\0') >= 0)
            {
                throw new ArgumentException("Values must not contain null characters");
            }
        }

        /// <summary>
        /// Returns true if and only if the supplied string contains a newline.
        /// </summary>
        /// <param name="value">The string to check for newlines.</param>
        /// <returns>True if and only if the supplied string contains a newline.</returns>
        private static bool containsNewline(string value)
        {
            // A null string counts as having no newline. CR and LF are both rejected because
            // either would split a line on read.
            return (value != null) && ((value.IndexOf('\r') >= 0) || (value.IndexOf('\n') >= 0));
        }

        /// <summary>
        /// Converts the passed-in 16-bit integer into a 4-hexchar string and appends them unboxed to the destination byte array.
        /// </summary>
        /// <param name="input">The short to convert.</param>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="offset">The offset within the byte array.</param>
        private static void shortToHexString(short input, byte[] dest, int offset)
        {
            // The high byte is written first, so 0x0103 becomes "0103".
            byteToHexString((byte)((input >> 8) & 0xFF), dest, offset);
            byteToHexString((byte)(input & 0xFF), dest, offset + 2);
        }

        /// <summary>
        /// Converts the passed-in byte into a 2-hexchar string and appends them unboxed to the destination byte array.
        /// </summary>
        /// <param name="input">The byte to convert.</param>
        /// <param name="dest">The destination byte array.</param>
        /// <param name="offset">The offset within the byte array.</param>
        private static void byteToHexString(byte input, byte[] dest, int offset)
        {
            // High nybble first, in lower-case digits, so 0xAB becomes "ab".
            dest[offset] = ICAFile.nybbleToHexChar[(input >> 4) & 0xF];
            dest[offset + 1] = ICAFile.nybbleToHexChar[(input & 0xF)];
        }
    }
}

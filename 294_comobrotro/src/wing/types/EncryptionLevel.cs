using System;
using System.Collections.Generic;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the level of ICA session encryption.
	/// </summary>
	/// <remarks>
	/// When converting to an ICA string, all values other than BASIC are ICA enryption values.
	/// When converting to a session key, all values are acceptable.
	/// <see cref="ICAConstants"/> for the ICA file values.
	/// </remarks>
	public sealed class EncryptionLevel
	{
		/// <summary>
		/// The name is the session key value from ICAConstants and is also what ToString and
		/// convertToSessionKey return.
		/// </summary>
		public static readonly EncryptionLevel BASIC = new EncryptionLevel(ICAConstants.VALUE_SESSION_KEY_ENC_BASIC);
		public static readonly EncryptionLevel RC5_LOGIN = new EncryptionLevel(ICAConstants.VALUE_SESSION_KEY_ENC_RC5_LOGIN);
		public static readonly EncryptionLevel RC5_40 = new EncryptionLevel(ICAConstants.VALUE_SESSION_KEY_ENC_RC5_40);
		public static readonly EncryptionLevel RC5_56 = new EncryptionLevel(ICAConstants.VALUE_SESSION_KEY_ENC_RC5_56);
		public static readonly EncryptionLevel RC5_128 = new EncryptionLevel(ICAConstants.VALUE_SESSION_KEY_ENC_RC5_128);

		/// <summary>
		/// Keys are lower-cased and fromString lower-cases its input, giving a case-insensitive
		/// lookup over an ordinal dictionary.
		/// </summary>
		private static readonly Dictionary<string, EncryptionLevel> fromStringLookup = new Dictionary<string, EncryptionLevel>(StringComparer.Ordinal) { { BASIC.ToString().ToLower(), BASIC }, { RC5_LOGIN.ToString().ToLower(), RC5_LOGIN }, { RC5_40.ToString().ToLower(), RC5_40 }, { RC5_56.ToString().ToLower(), RC5_56 }, { RC5_128.ToString().ToLower(), RC5_128 } };

		/// <summary>
		/// The name of this value.
		/// </summary>
		private readonly string name;

		/// <summary>
		/// Constructor.
		/// </summary>
		private EncryptionLevel(String name)
		{
			this.name = name;
		}

		/// <summary>
		/// Converts the supplied <paramref name="encryptionLevelStr"/> String into
		/// the corresponding <c>EncryptionLevel</c> or <c>null</c> if the supplied String does not
		/// match any of the known <c>EncryptionLevel</c>s.
		/// </summary>
		/// <param name="encryptionLevelStr">the encryption level of interest</param>
		/// <returns>the corresponding <c>EncryptionLevel</c> instance or <c>null</c> if the supplied String
		///   is invalid</returns>
		public static EncryptionLevel fromString(String encryptionLevelStr)
		{
			// A null input gives null rather than throwing.
			if (encryptionLevelStr == null)
			{
				return null;
			}

			EncryptionLevel encLevel;
			// TryGetValue leaves encLevel null when the key is unknown, which is the documented
			// result for invalid input.
			fromStringLookup.TryGetValue(encryptionLevelStr.ToLower(), out encLevel);
			return encLevel;
		}

		/// <summary>
		/// Converts this EncryptionLevel into the corresponding ICA String for
		/// placement into an ICA file.
		/// </summary>
		/// <returns>the corresponding ICA String for the enum or <c>null</c> if not present
		///   in the ICA file</returns>
		public String toICAString()
		{
			String result = null;

			// The ICA file uses different constants from the session key names, so each level is
			// mapped explicitly.
			if (Equals(RC5_128))
			{
				result = ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_128;
			}
			else if (Equals(RC5_56))
			{
				result = ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_56;
			}
			else if (Equals(RC5_40))
			{
				result = ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_40;
			}
			else if (Equals(RC5_LOGIN))
			{
				// RC5_LOGIN is written with the RC5 authentication constant, and fromICAString
				// reads that constant back as RC5_LOGIN.
				result = ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_AUTH; // note that RC5_LOGIN does not use the same constant as session key
			}
			else if (Equals(BASIC))
			{
				// not present in ICA file
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Generate a session key string for this authentication method
		/// </summary>
		/// <returns>session key string</returns>
		public String convertToSessionKey()
		{
			return name;
		}

		/// <summary>
		/// Converts the supplied <paramref name="icaSetting"/> String into
		/// the corresponding <c>EncryptionLevel</c>.
		/// </summary>
		/// <param name="icaSetting">the String found in the ICA file for the encryption level</param>
		/// <returns>the corresponding <c>EncryptionLevel</c> instance or <c>BASIC</c> if the
		///   supplied String is <c>null</c> or otherwise invalid</returns>
		public static EncryptionLevel fromICAString(String icaSetting)
		{
			// BASIC is the default because BASIC is never written to an ICA file, so an absent or
			// unrecognised setting reads back as BASIC.
			EncryptionLevel result = BASIC;

			if (icaSetting != null)
			{
				// The comparisons already ignore case, so lower-casing here does not change which
				// branch matches.
				String icaSettingLower = icaSetting.ToLower();
				if (ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_128.Equals(icaSettingLower, StringComparison.OrdinalIgnoreCase))
				{
					result = RC5_128;
				}
				else if (ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_56.Equals(icaSettingLower, StringComparison.OrdinalIgnoreCase))
				{
					result = RC5_56;
				}
				else if (ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_40.Equals(icaSettingLower, StringComparison.OrdinalIgnoreCase))
				{
					result = RC5_40;
				}
				else if (ICAConstants.VALUE_ENCRYPTION_LEVEL_RC5_AUTH.Equals(icaSettingLower, StringComparison.OrdinalIgnoreCase))
				{
					result = RC5_LOGIN; // note that RC5_LOGIN does not use the same constant as session key
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>string representation of this object</returns>
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Override of hashCode().
		/// </summary>
		/// <returns>a hash code for this object</returns>
		public override int GetHashCode()
		{
			// Consistent with Equals, which compares the exact name.
			return 67 * name.GetHashCode();
		}

		/// <summary>
		/// Override of equals().
		/// </summary>
		/// <param name="o">the object to test for equality to this</param>
		/// <returns><c>true</c> only if <paramref name="o"/> is another <c>EncryptionLevel</c>
		///   instance which is equal to this, <c>false</c> otherwise</returns>
		public override bool Equals(object o)
		{
			EncryptionLevel other = o as EncryptionLevel;
			if (other == null)
			{
				return false;
			}
			return this.name == other.name;
		}
	}
}

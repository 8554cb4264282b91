/*
 * Typesafe enum of four audio quality levels, with conversions between its names, session keys and
 * ICA setting values from ICAConstants. Name parsing is case-insensitive through
 * Strings.EqualsIgnoreCase, and unmatched input yields null. OFF has no ICA value, so toICAString
 * gives null for it and fromICAString never returns OFF.
 */
using System;

using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	public sealed class AudioQuality
	{

		public static readonly AudioQuality HIGH = new AudioQuality("AudioHigh");
		public static readonly AudioQuality MEDIUM = new AudioQuality("AudioMedium");
		public static readonly AudioQuality LOW = new AudioQuality("AudioLow");
		public static readonly AudioQuality OFF = new AudioQuality("AudioOff");

		private readonly string name;

		private AudioQuality(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		public static AudioQuality fromString(string str)
		{
			AudioQuality ret = null;
			// For example, "audiohigh" matches HIGH because the comparison ignores case.
			if (Strings.EqualsIgnoreCase(AudioQuality.HIGH.ToString(), str))
			{
				ret = AudioQuality.HIGH;
			}
			else if (Strings.EqualsIgnoreCase(AudioQuality.MEDIUM.ToString(), str))
			{
				ret = AudioQuality.MEDIUM;
			}
			else if (Strings.EqualsIgnoreCase(AudioQuality.LOW.ToString(), str))
			{
				ret = AudioQuality.LOW;
			}
			else if (Strings.EqualsIgnoreCase(AudioQuality.OFF.ToString(), str))
			{
				ret = AudioQuality.OFF;
			}
			return ret;
		}

		public string convertToSessionKey()
		{
			// Starts from the audio-off key, so OFF and any instance not matched below map to it.
			string key = ICAConstants.VALUE_SESSION_KEY_AUDIO_OFF;
			if (this.Equals(AudioQuality.HIGH))
			{
				key = ICAConstants.VALUE_SESSION_KEY_AUDIO_HIGH;
			}
			else if (this.Equals(AudioQuality.MEDIUM))
			{
				key = ICAConstants.VALUE_SESSION_KEY_AUDIO_MEDIUM;
			}
			else if (this.Equals(AudioQuality.LOW))
			{
				key = ICAConstants.VALUE_SESSION_KEY_AUDIO_LOW;
			}
			return key;
		}

		public string toICAString()
		{
			// Stays null for OFF, since only the three other levels have an ICA quality value.
			string icaStr = null;
			if (name.Equals(AudioQuality.HIGH.name))
			{
				icaStr = ICAConstants.VALUE_AUDIO_HIGH_QUALITY;
			}
			else if (name.Equals(AudioQuality.MEDIUM.name))
			{
				icaStr = ICAConstants.VALUE_AUDIO_MEDIUM_QUALITY;
			}
			else if (name == AudioQuality.LOW.name)
			{
				icaStr = ICAConstants.VALUE_AUDIO_LOW_QUALITY;
			}

			return icaStr;
		}

		public static AudioQuality fromICAString(string str)
		{
			AudioQuality ret = null;
			if (Strings.EqualsIgnoreCase(ICAConstants.VALUE_AUDIO_HIGH_QUALITY, str))
			{
				ret = AudioQuality.HIGH;
			}
			else if (Strings.EqualsIgnoreCase(ICAConstants.VALUE_AUDIO_MEDIUM_QUALITY, str))
			{
				ret = AudioQuality.MEDIUM;
			}
			else if (Strings.EqualsIgnoreCase(ICAConstants.VALUE_AUDIO_LOW_QUALITY, str))
			{
				ret = AudioQuality.LOW;
			}
			return ret;
		}

		public override int GetHashCode()
		{
			// Built from name alone, matching Equals, which compares names rather than references.
			return 47 * name.GetHashCode();
		}

		public override bool Equals(object o)
		{
			AudioQuality other = o as AudioQuality;
			if (other == null)
			{
				return false;
			}
			// other.ToString() returns the other instance's name, so this is a name comparison and
			// two instances with the same name are equal.
			return name == other.ToString();
		}
	}
}

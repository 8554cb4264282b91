/*
 * Maps each of four fixed display color depths between three forms: a "<bpp>bpp" name from
 * ToString, an ICA code and an RDP value. The constructor is private, so the four constants are
 * the only instances and the parsers return those same objects or null.
 */
using System.Globalization;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents display color depth in bits per pixel.
	/// </summary>
	public sealed class ColorDepth
	{
		/// <summary>
		/// Arguments are bits per pixel, ICA code and RDP value; COLOR_16 has 4 bpp but an RDP
		/// value of 8, so toRDPValue is not always the bpp.
		/// </summary>
		public static readonly ColorDepth COLOR_16 = new ColorDepth(4, 1, 8);
		public static readonly ColorDepth COLOR_256 = new ColorDepth(8, 2, 8);
		public static readonly ColorDepth COLOR_HIGH = new ColorDepth(16, 4, 16);
		public static readonly ColorDepth COLOR_TRUE = new ColorDepth(24, 8, 24);

		private int bpp;
		private int icaSetting;
		private int rdpSetting;

		private ColorDepth(int bpp, int icaSetting, int rdpSetting)
		{
			this.bpp = bpp;
			this.icaSetting = icaSetting;
			this.rdpSetting = rdpSetting;
		}

		public override string ToString()
		{
			return bpp + "bpp";
		}

		/// <summary>
		/// Compares case-insensitively with each constant's name, so "16BPP" gives COLOR_HIGH; no
		/// match gives null.
		/// </summary>
		public static ColorDepth fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(COLOR_16.ToString(), str))
            {
                return COLOR_16;
            }

            if (Strings.EqualsIgnoreCase(COLOR_256.ToString(), str))
            {
                return COLOR_256;
            }

            if (Strings.EqualsIgnoreCase(COLOR_HIGH.ToString(), str))
            {
                return COLOR_HIGH;
            }

            if (Strings.EqualsIgnoreCase(COLOR_TRUE.ToString(), str))
            {
                return COLOR_TRUE;
            }

            return null;
        }

		public static ColorDepth fromICAString(string str)
		{
			ColorDepth result = null;
			// Exact, case-sensitive match on the ICA code with no trimming, so " 4" gives null.
			if (str == "1") result = COLOR_16;
			else if (str == "2") result = COLOR_256;
			else if (str == "4") result = COLOR_HIGH;
			else if (str == "8") result = COLOR_TRUE;
			return result;
		}

		public int toICAValue()
		{
			return icaSetting;
		}

		public string ToICAString()
		{
			return icaSetting.ToString(CultureInfo.InvariantCulture);
		}

		public int toRDPValue()
		{
			return rdpSetting;
		}
	}
}

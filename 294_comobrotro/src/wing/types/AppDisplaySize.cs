using com.obrotro.wing.util;
using System;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// A data object giving encapsulating a size of a display.  There are two forms of display sizes: pixel sizes and
	/// percentages.  When given an array a display a <see cref="AppDisplaySize"/> instance that uses pixels can provide the size
	/// of the display to use.  When given a <see cref="AppDisplaySize"/> instance that uses percentages, the array of displays is 
	/// searched to find the one that should be used.
	/// 
	/// To create an instance of this class, use the static methods <see cref="AppDisplaySize.fromPixels"/> and <see cref="AppDisplaySize.fromPercentage"/>.
	/// </summary>
	public abstract class AppDisplaySize
	{
		/// <summary>
		/// Common place to look up the string representation of the name for percentage-encoded display presentation sizes.
		/// </summary>
		public static readonly string PERCENT = "percent";

		/// <summary>
		/// Common place to look up the string representation of the name for fixed-pixel-size display presentation sizes.
		/// </summary>
		public static readonly string PIXELS = "pixels";

		/// <summary>
		/// Common place to look up the string representation of the name for 'maximum' display presentation sizes.
		/// </summary>
		public static readonly string FULLSCREEN = "fullscreen";

		/// <summary>
		/// Common place to look up the string representation of the name for 'seamless' display presentation sizes.
		/// </summary>
		public static readonly string SEAMLESS = "seamless";

		/// <summary>
		/// If true, indicates that this display size describes a fixed size of pixels.
		/// </summary>
		private sealed class PixelsImpl : AppDisplaySize
		{
			/// <summary>
			/// Pixel width for this presentation size.
			/// </summary>
			private readonly long width;

			/// <summary>
			/// Pixel height for this presentation size.
			/// </summary>
			private readonly long height;

			/// <summary>
			/// Constructs a newly allocated object describing a display with the given size.
			/// </summary>
			/// <param name="width">Width, in pixels, of this display.</param>
			/// <param name="height">Height, in pixels, of this display.</param>
			public PixelsImpl(long width, long height)
			{
				// Nothing is validated here. fromPixels accepts zero or negative sizes, and only
				// fromString rejects them.
				this.width = width;
				this.height = height;
			}

			/// <summary>
			/// If true, indicates that this display size describes a fixed size of pixels.
			/// </summary>
			public override bool isPixels()
			{
				return true;
			}
		  
			/// <summary>
			/// Returns the width, in pixels, of the display described by this object.
			/// </summary>
			/// <returns>Width, in pixels.</returns>
			public override long getWidth()
			{
				return width;
			}

			/// <summary>
			/// Returns the height, in pixels, of the display described by this object.
			/// </summary>
			/// <returns>Height, in pixels.</returns>
			public override long getHeight()
			{
				return height;
			}

			/// <summary>
			/// Pixel width of the display represented by this DisplaySize object.  This method simply returns the 
			/// fixed <see cref="width"/> value that is assigned by the constructor <see cref="PixelsImpl"/>.
			/// </summary>
			/// <param name="screenWidth">Width of the display on which this size will be used.  This value is ignored.</param>
			/// <returns>Width in pixels.</returns>
			public override long calcPixelWidth(long screenWidth)
			{
				// The screen width is ignored; a pixel size is the same on every display.
				return width;
			}

			/// <summary>
			/// Pixel height of the display represented by this DisplaySize object.  This method simply returns the 
			/// fixed <see cref="height"/> value that is assigned by the constructor <see cref="PixelsImpl"/>.
			/// </summary>
			/// <param name="screenHeight">Height of the display on which this size will be used.  This value is ignored.</param>
			/// <returns>Height in pixels.</returns>
			public override long calcPixelHeight(long screenHeight)
			{
				return height;
			}

			public override string ToString()
			{
				// Example: 640 by 480 prints as "640x480", the same form fromString parses.
				return this.width + "x" + this.height;
			}

			public override bool Equals(object o)
			{
				PixelsImpl other = o as PixelsImpl;
				if (other == null)
				{
					return false;
				}

				// Only another PixelsImpl can be equal, so "100%" never equals a pixel size.
				return this.width == other.width && this.height == other.height;
			}

			public override int GetHashCode()
			{
				// Here ^ binds tighter than |, so this is ((w>>16)^w) | ((h>>16)^h), cut to 32
				// bits. Example: 640x480 gives 640 | 480 = 992.
				return (int)((width >> 16) ^ width | (height >> 16) ^ height);
			}
		}



		/// <summary>
		/// If true, indicates that this display size describes a percentage size of a display.
		/// </summary>
		private sealed class PercentageImpl : AppDisplaySize
		{
			/// <summary>
			/// The percentage of the display being described.  This value is always greater than zero.
			/// </summary>
			private readonly int percentage;

			/// <summary>
			/// Constructs a newly allocated object describing a display by percentage of its size.  
			/// </summary>
			/// <param name="percentage">Percentage of the display being described.  This value must be greater than zero.  Because the
			/// display is being presented as a square, the width and the height are the square root of this percentage now it describes
			/// the size of the display in area.
			/// </param>
			public PercentageImpl(int percentage)
			{
				// Zero and negative values are rejected. There is no upper bound here; only
				// fromString limits the range to 1 to 100.
				if (percentage < 1) 
				{
					throw new System.ArgumentException("percentage cannot be negative");
				}
				this.percentage = percentage;
			}

			/// <summary>
			/// If true, indicates that this display size describes a percentage size of a display
			/// </summary>
			public override  bool isPercentage()
			{
				return true;
			}
		  
			/// <summary>
			/// Returns the percentage size (greater than zero) which this object is describing.
			/// </summary>
			/// <returns>Percentage size.</returns>
			public override int getPercentage()
			{
				return percentage;
			}

			/// <summary>
			/// Pixel width of the display represented by this DisplaySize object.  Because the percentage is really describing
			/// an area, the returned value is the given screenWidth multiplied by the square root of the percentage divided by 100.
			/// </summary>
			/// <param name="screenWidth">Width of the display on which this size will be used.  This value must be greater than zero.</param>
			/// <returns>Width in pixels.</returns>
			public override long calcPixelWidth(long screenWidth)
			{
				// The percentage is of area, so each side scales by its square root. Example: 25%
				// of 1024 is 0.5 × 1024 = 512, and 50% of 1000 is 707.1, which rounds to 707.
				double percent = System.Math.Sqrt((0.01) * percentage);
				// Math.Round rounds exact halves to the even neighbour, so 2.5 becomes 2.
				return (long)System.Math.Round(percent * screenWidth);
			}

			/// <summary>
			/// Pixel height of the display represented by this DisplaySize object.  Because the percentage is really describing
			/// an area, the returned value is the given screenHeight multiplied by the square root of the percentage divided by 100.
			/// </summary>
			/// <param name="screenHeight">Height of the display on which this size will be used.  This value must be greater than zero.</param>
			/// <returns>Height in pixels.</returns>
			public override long calcPixelHeight(long screenHeight)
			{
				double percent = System.Math.Sqrt((0.01) * percentage);
				// Same scaling as the width. Example: 25% of 768 is 384.
				return (long)System.Math.Round(percent * screenHeight);
			}
			
			
			public override string ToString()
			{
				// Example: 75 prints as "75%", the form fromString parses.
				return this.percentage + "%";
			}

			public override bool Equals(object o)
			{
				PercentageImpl other = o as PercentageImpl;
				return other != null && percentage == other.percentage;
			}

			public override int GetHashCode()
			{
				// The percentage itself is the hash, which matches Equals.
				return percentage;
			}
		}	  

		/// <summary>
		/// If true, indicates that this display size describes being displayed at maximum screen size.
		/// </summary>
		private sealed class FullScreenImpl : AppDisplaySize
		{
			/// <summary>
			/// If true, indicates that this display size describes being displayed at maximum screen size.
			/// </summary>
			public override bool isFullScreen() 
			{
				return true;
			}
			
			/// <summary>
			/// Pixel width of the display represented by this DisplaySize object.  This class computes the width using the precise
			/// display size,  what is computed is the full scren size.  This method simply returns the 
			/// given screenWidth value. 
			/// </summary>
			/// <param name="screenWidth">Width of the display on which this size will be used.</param>
			/// <returns>Width in pixels.</returns>
			public override long calcPixelWidth(long screenWidth)
			{
				// Full screen always takes the whole given width.
				return screenWidth;
			}

			/// <summary>
			/// Pixel height of the display represented by this DisplaySize object.  This method simply returns the 
			/// given screenHeight value. 
			/// </summary>
			/// <param name="screenHeight">Height of the display on which this size will be used.</param>
			/// <returns>Height in pixels.</returns>
			public override long calcPixelHeight(long screenHeight)
			{
				// Full screen always takes the whole given height.
				return screenHeight;
			}

			public override string ToString()
			{
				return AppDisplaySize.FULLSCREEN;
			}

			public override bool Equals(object o)
			{
				// All FullScreenImpl instances are equal to each other.
				return o is FullScreenImpl;
			}

			public override int GetHashCode()
			{
				// A fixed hash, so every full-screen instance hashes alike, as Equals requires.
				return 1061497409;
			}
		}

		/// <summary>
		/// If true, indicates that this display size describes a seamless window experience (i.e. the window containing the 
		/// application occupies the full screen but has no title bar.  the content region shows the application's content at its true
		/// screen size.
		/// </summary>
		private sealed class SeamlessImpl : AppDisplaySize
		{
			/// <summary>
			/// If true, indicates that this display size describes being displayed at maximum screen size without borders.
			/// </summary>		  
			public override bool isSeamless() 
			{
				return true;
			}

			/// <summary>
			/// Pixel width of the display represented by this DisplaySize object.  This class computes the width using the precise
			/// display size,  what is computed is the full scren size.  This method simply returns the 
			/// given screenWidth value. 
			/// </summary>
			/// <param name="screenWidth">Width of the display on which this size will be used.</param>
			/// <returns>Width in pixels.</returns>
			public override long calcPixelWidth(long screenWidth)
			{
				// Seamless also takes the whole given width.
				return screenWidth;
			}
			
			public override long calcPixelHeight(long screenHeight)
			{
				// Seamless also takes the whole given height.
				return screenHeight;
			}
			
			public override string ToString()
			{
				return AppDisplaySize.SEAMLESS;
			}

			public override bool Equals(object o)
			{
				// All SeamlessImpl instances are equal to each other.
				return o is SeamlessImpl;
			}

			public override int GetHashCode()
			{
				// A fixed hash, so every seamless instance hashes alike, as Equals requires.
				return 885468233;
			}
		}

		/// <summary>
		/// Pixel width of the display represented by this object for a display of the given width.
		/// </summary>
		/// <param name="screenWidth">Width of the display on which this size will be used.</param>
		/// <returns>Width in pixels.</returns>
		public abstract long calcPixelWidth(long screenWidth);

		/// <summary>
		/// Pixel height of the display represented by this object for a display of the given height.
		/// </summary>
		/// <param name="screenHeight">Height of the display on which this size will be used.</param>
		/// <returns>Height in pixels.</returns>
		public abstract long calcPixelHeight(long screenHeight);
		
		/// <summary>
		/// Creates a newly allocated data object describing a display size in pixels.
		/// </summary>
		/// <param name="width">Width of the display in pixels.</param>
		/// <param name="height">Height of the display in pixels.</param>
		/// <returns>Display size object representing a display of the given size.</returns>
		public static AppDisplaySize fromPixels(long width, long height) 
		{
			// Each factory call returns a new object, so compare sizes with Equals, not ==.
			return new PixelsImpl(width, height);
		}

		/// <summary>
		/// Creates a newly allocated data object describing a display size by percentage size.  
		/// </summary>
		/// <param name="percentage">Percentage of the display being described.  This value must be greater than zero.  Because the
		/// display is being presented as a square, the width and the height are the square root of this percentage now it describes
		/// the size of the display in area.
		/// </param>
		/// <returns>Display size object representing a percentage of display.</returns>
		public static AppDisplaySize fromPercentage(int percentage) 
		{
			// Values above 100 are accepted here; only fromString rejects them.
			return new PercentageImpl(percentage);
		}

		/// <summary>
		/// Creates a newly allocated data object describing a full screen display presentation size.
		/// </summary>
		public static AppDisplaySize fromFullScreen()
		{
			return new FullScreenImpl();
		}

		/// <summary>
		/// Creates a newly allocated data object describing a seamless display presentation size.
		/// </summary>
		public static AppDisplaySize fromSeamless() 
		{
			return new SeamlessImpl();
		}

		/// <summary>
		/// If true, indicates that this display size describes being displayed without borders.
		/// </summary>
		public virtual bool isSeamless()
		{
			// These base defaults return false or 0. Callers must test isPixels or isPercentage
			// before reading getWidth, getHeight or getPercentage.
			return false;
		}
		/// <summary>
		/// If true, indicates that this display size describes a fixed size of pixels.
		/// </summary>
		public virtual bool isPixels()
		{
			return false;
		}

		/// <summary>
		/// Returns the width, in pixels, of the display described by this object.
		/// </summary>
		/// <returns>Width, in pixels.</returns>
		public virtual long getWidth()
		{
			// Non-pixel sizes report 0, not the size they would compute.
			return 0;
		}

		/// <summary>
		/// Returns the height, in pixels, of the display described by this object.
		/// </summary>
		/// <returns>Height, in pixels.</returns>
		public virtual long getHeight()
		{
			return 0;
		}

		/// <summary>
		/// If true, indicates that this display size describes a percentage size of a display
		/// </summary>
		public virtual bool isPercentage()
		{
			return false;
		}
		/// <summary>
		/// Returns the percentage size (greater than zero) which this object is describing.
		/// </summary>
		/// <returns>Percentage size.</returns>
		public virtual int getPercentage()
		{
			// Non-percentage sizes report 0.
			return 0;
		}
		public virtual bool isFullScreen()
		{
			return false;
		}

		/// <summary>
		/// Converts a string to an <c>AppDisplaySize</c> object.  The syntax of the string is:
		/// <blockquote>width 'x' height</blockquote>
		/// Examples (both of which have 640 by 480 display sizes:
		/// <blockquote>640x480</blockquote><blockquote>640X480</blockquote>
		/// And a percentage display:
		/// <code>75%
		/// </code>
		/// Thie method returns null when the given string is null.
		/// </summary>
		/// <param name="str">String to parse into an AppDisplaySize.</param>
		/// <returns><code>null</code> if the string cannot be parsed as a width (positive integer) followed by the character 'x'
		/// followed by a height (positive integer).</returns>
		public static AppDisplaySize fromString(string str) 
		{
			// Null gives null without entering the try block.
			if (str == null) return null;

			try
			{
				// The keywords are tested before the '%' and 'x' forms.
				if (Strings.EqualsIgnoreCase(AppDisplaySize.FULLSCREEN, str))
				{
					return fromFullScreen();
				}
				else if (Strings.EqualsIgnoreCase(AppDisplaySize.SEAMLESS, str))
				{
					return fromSeamless();
				}
				else if (str.EndsWith("%"))
				{
					// Example: "75%" gives 75. A lone "%" throws FormatException, and "0%" or
					// "150%" falls through to null. int.Parse also allows surrounding whitespace
					// and a sign.
					int percent = int.Parse(str.Substring(0, str.Length - 1));
					if (percent > 0 && percent <= 100)
					{
						return fromPercentage(percent);
					}
				}
				else
				{
					// Only the first 'x' or 'X' splits the string. "640X480" gives 640 by 480, and
					// "1x2x3" fails when parsing "2x3".
					int nWidthHeightSeparator = str.ToLower().IndexOf("x");
					// An index above 0 means the width is non-empty. An index below Length - 1
					// means the height is non-empty.
					if (nWidthHeightSeparator > 0 && nWidthHeightSeparator < str.Length - 1)
					{
						long width = long.Parse(str.Substring(0, nWidthHeightSeparator));
						long height = long.Parse(str.Substring(nWidthHeightSeparator + 1));
						// Zero or negative sizes fall through to null.
						if (width > 0 && height > 0)
						{
							return fromPixels(width, height);
						}
					}
				}
            }
            catch (System.FormatException)
            {
                // We'll fail below...
            }
            catch (System.OverflowException)
            {
                // We'll fail below...
            }
            catch (System.ArgumentNullException)
            {
                // We'll fail below...
            }
            // Every unparsable, out-of-range or throwing input ends here with null.
            return null;
		}
	}

}

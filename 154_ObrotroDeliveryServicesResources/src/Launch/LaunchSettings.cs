/*
 * Collects client and display options for a launch, with the enums they use and an immutable
 * integer pair. Only ClientType gets a preset value, ICA_30; strings and nullable options stay
 * null until assigned. Several enums give extra names to existing numbers, so either name parses
 * and compares as the same value.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class LaunchSettings
    {
        /// <summary>
        /// Presetting ClientType here means an object built without setting it still carries ICA_30
        /// rather than the enum's default value.
        /// </summary>
        public LaunchSettings()
        {
            ClientType = com.obrotro.wing.types.ClientType.ICA_30;
        }

        public String DeviceId
        {
            get;
            set;
        }

        public String ClientName
        {
            get;
            set;
        }

        public String ClientAddress
        {
            get;
            set;
        }

        public DisplaySize DisplaySize
        {
            get;
            set;
        }

        /// <summary>
        /// The option enums are nullable so that null marks an option never set, distinct from
        /// every member including zero-valued ones such as Bpp4, Local and Off.
        /// </summary>
        public ColorDepth? ColorDepth
        {
            get;
            set;
        }

        public KeyPassthrough? KeyPassthrough
        {
            get;
            set;
        }

        public AudioQuality? AudioQuality
        {
            get;
            set;
        }

        /// <summary>
        /// Boolean options are nullable for the same reason: null, true and false are three
        /// separate states.
        /// </summary>
        public bool? SpecialFolderRedirection
        {
            get;
            set;
        }

        public bool? ClearTypeRemoting
        {
            get;
            set;
        }

        public bool? VirtualComPort
        {
            get;
            set;
        }

        public bool? ComPortMapping
        {
            get;
            set;
        }

        public bool? ClientPrinter
        {
            get;
            set;
        }

        public bool? ShowDesktopViewer
        {
            get;
            set;
        }

        public string Launcher
        {
            get;
            set;
        }

        public String Title
        {
            get;
            set;
        }

        public String Template
        {
            get;
            set;
        }

        public com.obrotro.wing.types.ClientType ClientType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Absolute is zero, so a DisplaySizeType left at its default reads as Absolute, also named
    /// Pixel.
    /// </summary>
    public enum DisplaySizeType
    {
        Absolute = 0,
        Percentage = 1,
        FullScreen = 2,
        Seamless = 3,

        // The name other versions of the callers use for the same member.
        Pixel = Absolute,
    }

    /// <summary>
    /// The numbers are positions 0 to 3, not bit counts: casting Bpp24 to int gives 3, not 24.
    /// </summary>
    public enum ColorDepth
    {
        Bpp4 = 0,
        Bpp8 = 1,
        Bpp16 = 2,
        Bpp24 = 3,

        // The names other versions of the callers use for the same members.
        Color16 = Bpp4,
        Colors2 = Bpp4,
        Color256 = Bpp8,
        Colors256 = Bpp8,
        High = Bpp16,
        ColorsHigh = Bpp16,
        True = Bpp24,
        ColorsTrue = Bpp24
    }

    /// <summary>
    /// FullScreenOnly, Full and FullScreen all equal 2, so a switch can carry a case for only one
    /// of them, since duplicate case values do not compile.
    /// </summary>
    public enum KeyPassthrough
    {
        Local = 0,
        Remote = 1,
        FullScreenOnly = 2,

        // The names other versions of the callers use for the same members.
        Off = Local,
        Full = FullScreenOnly,
        FullScreen = FullScreenOnly,
    }

    public enum AudioQuality
    {
        Off = 0,
        Low = 1,
        Medium = 2,
        High = 3,

        // The names other versions of the callers use for the same members.
        Med = Medium
    }

    /// <summary>
    /// Immutable pair: X and Y are fixed by the constructor, which accepts any int including
    /// negatives.
    /// </summary>
    public class Rectangle
    {
        private readonly int x;
        private readonly int y;

        public Rectangle(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }
    }
}

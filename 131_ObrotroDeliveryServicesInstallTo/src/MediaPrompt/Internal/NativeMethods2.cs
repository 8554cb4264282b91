/*
 * Holds the message numbers for a SHBrowseForFolder dialog callback, choosing the wide-character
 * set-selection message in the static constructor so that paths sent with it travel as Unicode.
 */
namespace Obrotro.DeliveryServices.Install.Tools.Shared.MediaPrompt.Internal
{
    internal static class NativeMethods2
    {
        public const int BFFM_ENABLEOK = 1125;
        public const int BFFM_INITIALIZED = 1;
        public const int BFFM_SELCHANGED = 2;
        public const int BFFM_SETSELECTIONA = 1126;
        public const int BFFM_SETSELECTIONW = 1127;

        public static readonly int BFFM_SETSELECTION;

        static NativeMethods2()
        {
            BFFM_SETSELECTION = BFFM_SETSELECTIONW;
        }
    }
}

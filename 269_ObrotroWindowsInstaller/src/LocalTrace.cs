using System;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Provides local tracing.
    /// </summary>
    internal static class LocalTrace
    {
        public static void WriteLine(string s)
        {
#if DEBUG
            Debug.WriteLine(s);
#endif
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(String.Format(CultureInfo.CurrentCulture, format, args));
        }
    }
}

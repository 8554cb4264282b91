/*
 * Sorts null and empty strings first and passes every other pair to
 * SafeNativeMethods.StrCmpLogicalW.
 */
using System.Collections.Generic;
using System.Security;

namespace Obrotro.DeliveryServices.Admin.Utils.Comparers
{
    public sealed class NaturalStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Null and empty are treated alike: either sorts before any non-empty string, and two
            // of them compare equal.
            if (string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y))
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
            {
                return 0;
            }

            return SafeNativeMethods.StrCmpLogicalW(x, y);
        }
    }
}

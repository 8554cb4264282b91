/*
 * Checks whether a port, given as text or as an integer, lies in the range this code accepts, 1 to
 * 65534.
 */
using System;

namespace Obrotro.ICA.PrintingPolicies
{
    public sealed class PrintingDataValidation
    {
        public static bool IsPortStringValid(string sPort)
        {
            int iResult = 0;
            if (!Int32.TryParse(sPort, out iResult))
            {
                return false;
            }
            return IsPortValid(iResult);
        }

        public static bool IsPortValid(int port)
        {
            // Both bounds are exclusive, so 0 and 65535 are rejected.
            if (port > 0 && port < 65535)
                return true;
            return false;
        }
    }
}

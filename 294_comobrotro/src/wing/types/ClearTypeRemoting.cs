/*
 * Typesafe enum of two font smoothing settings backed by the integers 0 and 1; its text and ICA
 * forms are both the integer's digits.
 */
using System.Linq;

using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    public class ClearTypeRemoting
    {

        public static readonly ClearTypeRemoting FONT_SMOOTHING_CLIENT_DEFAULT = new ClearTypeRemoting(0);
        public static readonly ClearTypeRemoting FONT_SMOOTHING_NONE = new ClearTypeRemoting(1);

        public static readonly ClearTypeRemoting[] ALL_INSTANCES = {
                FONT_SMOOTHING_CLIENT_DEFAULT, FONT_SMOOTHING_NONE
        };

        private readonly int ctrConfig;
        private ClearTypeRemoting(int initialValue)
        {
            ctrConfig = initialValue;
        }

        public static ClearTypeRemoting fromString(string input)
        {
            // Exact match on that text, so only "0" or "1" succeed; anything else, including null,
            // gives null from FirstOrDefault.
            return ALL_INSTANCES.FirstOrDefault(t => t.ToString() == input); 
        }

        public override string ToString()
        {
            return ctrConfig.ToString();
        }

        public string toICAString()
        {
            return ctrConfig.ToString();
        }

    }
}

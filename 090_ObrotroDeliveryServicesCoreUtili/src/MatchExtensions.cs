using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class MatchExtensions
    {
        /// <summary>
        /// Every capture of the named group, in the order of the input, or null when the group
        /// matched nothing.
        /// </summary>
        public static List<string> GetGroupValues(this Match match, string groupName)
        {
            Group group = match.Groups[groupName];
            if (!group.Success)
            {
                return null;
            }
            return group.Captures.Cast<Capture>().Select(capture => capture.Value).ToList();
        }
    }
}

/*
 * Abstract base for launch outcomes, with a settable list of remedy hint strings.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public abstract class LaunchResult
    {
        public List<string> RemedyHints { get; set; }
    }
}

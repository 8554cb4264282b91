using System.IO;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// The farm's own policy documents that a modeling run takes into account, and their format.
    /// </summary>
    public class ModelingScopeContext
    {
        public bool IsBinaryFormat { get; set; }

        public Stream MachinePolicyDocument { get; set; }

        public Stream UserPolicyDocument { get; set; }
    }
}

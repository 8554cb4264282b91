/*
 * Holds the inputs of one copy or move request so that CopyDestination and every copy handler read
 * the same values. It is filled once by the constructor and nothing here changes it afterwards.
 */
using System.IO;
using System.Management.Automation;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal class CopyContext
    {
        public CopyContext(Provider provider, ModelVisitor visitor, string source, string dest, bool move)
        {
            Provider = provider;
            Visitor = visitor;
            SourcePath = source;
            DestinationPath = dest;
            Move = move;
            // The pattern is built from the last segment of the source path only, with case
            // ignored. For example, a source of a\b* matches children named b1 and B2 under a.
            Pattern = new WildcardPattern(Path.GetFileName(source), WildcardOptions.Compiled | WildcardOptions.IgnoreCase);
        }

        public Provider Provider { get; private set; }
        public ModelVisitor Visitor { get; private set; }
        public string SourcePath { get; private set; }
        public string DestinationPath { get; private set; }
        public WildcardPattern Pattern { get; private set; }
        public bool Move { get; private set; }
    }
}

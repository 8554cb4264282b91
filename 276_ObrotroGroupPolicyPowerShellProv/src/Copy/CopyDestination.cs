/*
 * Splits a copy's destination path into the container to copy into and an optional new child name,
 * and notes any item already at that path.
 */
using System.IO;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal class CopyDestination<TParent, TChild>
        where TParent : class
        where TChild : class
    {
        public CopyDestination(CopyContext context)
        {
            try
            {
                // If the path itself names a TParent, children go into it under their default
                // names, so DestinationFileName stays null.
                var destination = context.Provider.GetMatchingObject(context.DestinationPath);
                DestinationParent = destination as TParent;
                if (DestinationParent != null)
                {
                    DestinationParentPath = context.DestinationPath;
                    DestinationFileName = null;
                    return;
                }
                // Otherwise an existing TChild at the path is kept so that a forced copy can
                // delete it first.
                ExactMatch = destination as TChild;
            }
            catch (FileNotFoundException)
            {
            }

            // For example, a\b\new splits into parent a\b and name new. DestinationParent stays
            // null if that parent is not a TParent.
            DestinationParentPath = Path.GetDirectoryName(context.DestinationPath);
            DestinationFileName = Path.GetFileName(context.DestinationPath);
            DestinationParent = context.Provider.GetMatchingObject(DestinationParentPath) as TParent;
        }

        public TParent DestinationParent { get; private set; }
        public TChild ExactMatch { get; private set; }
        public string DestinationParentPath { get; private set; }
        public string DestinationFileName { get; private set; }
    }
}

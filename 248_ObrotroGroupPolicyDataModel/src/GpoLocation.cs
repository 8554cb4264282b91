/*
 * Describes where a policy document lives and drives its loading and saving: Load and Save pass
 * Location, FileName and DocumentFlags to the document, and subclasses override GpoType, Location
 * and RereadNeeded to change the target.
 */
using System.IO;
using System.Runtime.InteropServices;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel
{
    public class GpoLocation
    {
        internal GpoLocation() { }

        internal virtual GpoType GpoType
        {
            get { return GpoType.File; }
        }

        internal virtual object Location
        {
            get { return null; }
        }

        internal string FileName
        {
            // A File-type location gets an empty name, and any other type, such as Stream, gets
            // Policies.gpf.
            get { return (GpoType == GpoType.File) ? string.Empty : "Policies.gpf"; }
        }

        public bool UseXml { get; set; }

        internal int DocumentFlags
        {
            get
            {
                using (var subKey = Microsoft.Win32.Registry.LocalMachine?.OpenSubKey("Software\\Obrotro\\GroupPolicy", false))
                {
                    var registryValue = subKey?.GetValue("UseXml");
                    // A registry UseXml value overrides the property, and a value that is not an
                    // int, or is zero or less, means false.
                    bool useXml = (registryValue == null) ? UseXml : (registryValue as int? > 0);
                    return
                        (int)GpoType |
                        65536 |
                        (useXml ? 512 : 256);
                }
            }
        }

        internal virtual void Load(IGPFDocument doc)
        {
            // A null document makes Load and Save do nothing.
            if (doc != null)
            {
                Utilities.ComDisposer.Release(doc.Load(Location, FileName, DocumentFlags));
            }
        }

        internal virtual void Save(IGPFDocument doc)
        {
            if (doc != null)
            {
                Utilities.ComDisposer.Release(doc.Save(Location, FileName, DocumentFlags));
            }
        }

        internal virtual bool RereadNeeded()
        {
            return false;
        }
    }
}

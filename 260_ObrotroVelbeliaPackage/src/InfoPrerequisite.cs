/*
 * A prerequisite whose required action depends on its detection text. Without a DetectionString it
 * becomes a warning for the user; with one it is treated as something to deploy. The user may
 * always enable it, but disabling is refused while MustInformUser holds.
 */
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    internal class InfoPrerequisite : PrerequisiteBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPrerequisite"/> class.
        /// </summary>
        public InfoPrerequisite(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod) :
            base(engine, node, createMethod)
        {
            // Info is supplied by the base class; a null and an empty DetectionString both count
            // as missing.
            RequiredAction = string.IsNullOrEmpty(Info.DetectionString)
                ? PrerequisiteType.Warning   // inform user
                : PrerequisiteType.Deployed; // install
        }

        /// <summary>
        /// This text is specified in optional <DetectionString/> element.
        /// </summary>
        public string DetectionString
        {
            get { return Info.DetectionString; }
        }

        public override bool CanDisable()
        {
            return !MustInformUser;
        }

        #region Toggle all allowed to the user if we want warnings to be checked

        public override bool CanEnable()
        {
            return true;
        }

        /// <summary>
        /// Keeps the same rule as CanDisable: when MustInformUser is true it returns false and
        /// leaves IsEnabled unchanged.
        /// </summary>
        public override bool Disable()
        {
            if (MustInformUser == false)
            {
                IsEnabled = false;
                return true;
            }
            return false;
        }

        public override bool Enable()
        {
            IsEnabled = true;
            return true;
        }
        #endregion
    }
}

/*
 * Describes a role as a package that raises property-change notifications, with its features,
 * optional, default and required feature sets, prerequisites and an informational flag.
 */
using Obrotro.Velbelia.Common;
using System.Collections.Generic;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    public interface IRole : IPackage,System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The interface does not state how Features relates to the three sets below.
        /// </summary>
        IEnumerable<IFeature> Features { get; }

        IEnumerable<IFeature> OptionalFeatures { get; }
        IEnumerable<IFeature> DefaultFeatures { get; }
        IEnumerable<IFeature> RequiredFeatures { get; }


        IEnumerable<IPrerequisite> Prerequisites { get; }
        /// <summary>
        /// Defines whether this "Role" is informational or functional
        /// </summary>
        bool IsInformational { get; }
    }
}

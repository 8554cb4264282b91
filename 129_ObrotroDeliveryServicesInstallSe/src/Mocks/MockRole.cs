/*
 * Stands in for a real role: the constructor gives a fixed id and display name and an empty list
 * for every feature and prerequisite collection, so callers can enumerate them without null
 * checks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    class MockRole : MockBase, IRole
    {
        public MockRole()
        {
            Id = "mockRole";
            DisplayName = "Mock Role";
            DefaultFeatures = new List<IFeature>();
            Features = new List<IFeature>();
            OptionalFeatures = new List<IFeature>();
            Prerequisites = new List<IPrerequisite>();
            RequiredFeatures = new List<IFeature>();
        }

        public IEnumerable<IFeature> DefaultFeatures { get; set; }

        public IEnumerable<IFeature> Features { get; set; }

        public IEnumerable<IFeature> OptionalFeatures { get; set; }

        public IEnumerable<IPrerequisite> Prerequisites { get; set; }

        public IEnumerable<IFeature> RequiredFeatures { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays false unless a caller assigns it.
        /// </summary>
        public bool IsInformational { get; set; }
    }
}

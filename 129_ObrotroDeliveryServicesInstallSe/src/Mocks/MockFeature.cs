/*
 * Declares an IFeature with no members beyond those of MockBase.
 */
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    class MockFeature : MockBase, IFeature
    {
        public MockFeature()
        {
        }
    }
}

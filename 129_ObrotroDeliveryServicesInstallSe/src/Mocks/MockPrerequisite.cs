/*
 * Provides an IPrerequisite whose two settable properties, MustInformUser and RequiredAction, keep
 * whatever values callers assign; everything else comes from MockBase.
 */
using Obrotro.Velbelia.Common;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    public class MockPrerequisite : MockBase, IPrerequisite
    {
        public bool MustInformUser
        {
            get;
            set;
        }

        public PrerequisiteType RequiredAction
        {
            get;
            set;
        }

        public MockPrerequisite()
        {
        }
    }
}

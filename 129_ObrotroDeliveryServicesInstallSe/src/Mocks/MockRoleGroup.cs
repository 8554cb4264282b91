/*
 * Stands in for a role group with a fixed id and display name and an empty, replaceable Roles list
 * that consumers can enumerate without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    class MockRoleGroup : MockBase, IRoleGroup
    {
        public MockRoleGroup()
        {
            Id = "mockRoleGroup";
            DisplayName = "Mock Role Group";
            Roles = new List<IRole>();
        }

        public IEnumerable<IRole> Roles { get; set; }
    }
}

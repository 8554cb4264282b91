/*
 * Tests that the steps which create local groups or change their members undo, on rollback, only
 * what they changed themselves. Each group is a file in the folder named by LOCAL_GROUPS_ROOT: its
 * first line is the description and each later line is a member. Each test points that variable at
 * a folder under the host's Root. It prepares state with LocalGroupManager, runs the steps, rolls
 * them back in reverse order and then reads the group files. Dispose clears the variable and the
 * host.
 */
using System;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Utilities;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The local group step in process under Mono (group lookup through the AccountManagement
    /// stand-in, groups through the NetAPI32 stand-in).
    /// </summary>
    public class LocalGroupStepTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own host and Root.
        /// </summary>
        private readonly FrameworkHost host = new FrameworkHost();

        public void Dispose()
        {
            // Cleared so that the groups folder of this test does not carry over to later tests in
            // the same process.
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", null);
            host.Dispose();
        }

        [Fact]
        public void RollbackRemovesOnlyTheGroupThatTheStepCreated()
        {
            string groups = Path.Combine(host.Root, "groups");
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", groups);
            // The group exists before the step runs, so the step must neither overwrite its
            // description, as the first assert shows, nor delete it on rollback.
            LocalGroupManager.CreateGroup("StoreAdmins", "Present before", false);
            var existing = new CreateLocalGroupStep("StoreAdmins", "Store administrators");
            var created = new CreateLocalGroupStep("StoreUsers", "Store users");

            existing.Execute(null);
            created.Execute(null);
            Assert.Equal("Present before", File.ReadAllLines(Path.Combine(groups, "StoreAdmins"))[0]);
            Assert.Equal("Store users", File.ReadAllLines(Path.Combine(groups, "StoreUsers"))[0]);

            // Rolled back in the reverse of the execution order.
            created.RollBack();
            existing.RollBack();
            Assert.False(File.Exists(Path.Combine(groups, "StoreUsers")));
            Assert.True(File.Exists(Path.Combine(groups, "StoreAdmins")));
        }

        [Fact]
        public void MemberStepsRollBackOnlyWhatTheyChanged()
        {
            string groups = Path.Combine(host.Root, "groups");
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", groups);
            LocalGroupManager.CreateGroup("StoreUsers", "Store users", false);
            // alice is a member before the step runs, so the step adds nothing and its rollback
            // must not remove her.
            LocalGroupManager.AddMember(@"HOST\alice", "StoreUsers", false);
            var present = new AddBuiltinUsertoLocalGroupStep(@"HOST\alice", "StoreUsers");
            var added = new AddBuiltinUsertoLocalGroupStep(@"HOST\bob", "StoreUsers");
            present.Execute(null);
            added.Execute(null);
            added.RollBack();
            present.RollBack();
            // bob's line is gone and alice's is kept.
            Assert.Equal(new[] { "Store users", @"HOST\alice" }, File.ReadAllLines(Path.Combine(groups, "StoreUsers")));

            var removed = new RemoveBuiltinUserfromLocalGroupStep(@"HOST\alice", "StoreUsers");
            var absent = new RemoveBuiltinUserfromLocalGroupStep(@"HOST\carol", "StoreUsers");
            removed.Execute(null);
            // carol was never a member, so this step removes nothing and its rollback must not add
            // her.
            absent.Execute(null);
            absent.RollBack();
            removed.RollBack();
            // removed.RollBack put alice back, and no line for carol was added.
            Assert.Equal(new[] { "Store users", @"HOST\alice" }, File.ReadAllLines(Path.Combine(groups, "StoreUsers")));
        }
    }
}

/*
 * Builds an in-memory mock install model made of roles, features and prerequisites. The
 * constructor selects role-based mode and calls UpdateRoleGroups. That method creates the mock
 * roles through static factory methods, chooses which ones to publish based on _editionType, and
 * fills Roles and two RoleGroups. The XenApp and console factories attach enable and disable
 * delegates, so switching a parent on or off cascades to its child features and prerequisites.
 * While the parent is enabled, its required children are pinned so they cannot be disabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    public class MockInstallModel : IInstallModel
    {
        #region IInstallModel Members

        /// <summary>
        /// Both collections must exist before UpdateRoleGroups runs, because it clears and refills
        /// them. _editionType already holds Platinum at this point, since field initializers run
        /// before the constructor body.
        /// </summary>
        public MockInstallModel()
        {
            Mode = InstallMode.RoleBased;
            RoleGroups = new ObservableCollection<IRoleGroup>();
            Roles = new ObservableCollection<IRole>();
            UpdateRoleGroups();
        }

        /// <summary>
        /// Each call creates new role objects, so any earlier instances are dropped from Roles
        /// rather than reused.
        /// </summary>
        private void UpdateRoleGroups()
        {
            var commonRoles = new List<IRole>();
            var otherRoles = new List<IRole>();

            // These two roles are created up front so that the exclusion below links the same
            // instances that are later added to the lists.
            MockRole xenapp = XenApp();
            MockRole ssonService = SsonService();
            
            // Some roles are excluded from others, since they share common functionality.
            xenapp.AddExclusion(ssonService);

            // Editions are cumulative. Platinum gets all seven roles (the four common ones plus
            // PVS, PCM and Litoria), Enterprise gets the four common roles plus Litoria, Advanced
            // gets only the four common roles, and any other value leaves both groups empty.
            if (_editionType == EditionType.Platinum)
            {
                otherRoles.Add(PVS());
                otherRoles.Add(PCM());
            }
            if (_editionType == EditionType.Platinum || _editionType == EditionType.Enterprise)
            {
                otherRoles.Add(Litoria());
            }
            if (_editionType == EditionType.Platinum || _editionType == EditionType.Enterprise || _editionType == EditionType.Advanced)
            {
                commonRoles.Add(xenapp);
                commonRoles.Add(WebInterface());
                commonRoles.Add(MerchSvr());
                commonRoles.Add(ssonService);
            }

            // Roles lists the common roles first and then the others, in insertion order. For
            // Platinum it begins with XenApp Server and ends with Litoria Agent.
            Roles.Clear();
            foreach (IRole role in commonRoles.Concat(otherRoles))
            {
                Roles.Add(role); 
            }

            RoleGroups.Clear();
            // Each group wraps the same list objects built above, so the groups and Roles hold the
            // same role instances.
            RoleGroups.Add(new MockRoleGroup()
                               {
                                   Id="Common",
                                   DisplayName="Common Roles",
                                   Roles=commonRoles
                               });
            RoleGroups.Add(new MockRoleGroup()
            {
                Id = "Other",
                DisplayName = "Other Roles",
                Roles = otherRoles
            });

        }

        private static MockRole MerchSvr() 
        {
            // Marked informational and given a note; this role has no features and no delegates.
            return new MockRole()
                       {
                           DisplayName = "Obrotro Merchandising Server",
                           IsInformational = true,
                           Notes="(Remember to to deploy this role on another server -- bare-metal install)"
                       };
        }

        private static MockRole PVS()
        {
            return new MockRole
                       {
                           DisplayName = "Provisioning Server"
                       };
        }

        private static MockRole Litoria()
        {
            return new MockRole
            {
                DisplayName = "Litoria Agent"
            };
        }

        private static MockRole PCM()
        {
            // The domain-membership prerequisite uses RequiredAction Ignore, whereas VisualCRT
            // uses Install.
            MockPrerequisite ad = AD();
            return new MockRole
                       {
                           DisplayName = "Power and Capacity Management Administration",
                           Prerequisites = new Collection<Obrotro.Velbelia.Common.IPrerequisite>() { ad }
                       };
        }

        private static MockRole XenApp()
        {
            MockFeature core = XenAppCore();
            IFeature sson = SsonAgent();
            IFeature es = EdgeSightAgent();
            IFeature amc = Console();
            // Features holds all four; the other three lists divide them into required (core),
            // default (console) and optional (SSON, EdgeSight).
            var xenapp = new MockRole
                             {
                                 DisplayName = "XenApp Server",
                                 Features = new List<IFeature>() { core, amc, sson, es },
                                 RequiredFeatures = new List<IFeature>() { core },
                                 DefaultFeatures = new List<IFeature>() { amc },
                                 OptionalFeatures = new List<IFeature>() { sson, es }
                             };

            // The lambda captures xenapp, core and amc, so it acts on these exact instances. It
            // sets the role's own flag, pins core with a CanDisableFunc that returns false, then
            // enables core and the default console. Optional features are left unchanged.
            xenapp.EnableFunc = () =>
                                    {
                                        xenapp.IsEnabled = true;
                                        core.CanDisableFunc = () => false;
                                        core.Enable();
                                        amc.Enable();
                                        return true;
                                    };
            // Removes core's pin before disabling it, then disables every feature, including the
            // optional ones. The order lifts the lock set on enable before core is asked to
            // disable.
            xenapp.DisableFunc = () =>
                                     {
                                         xenapp.IsEnabled = false;
                                         core.CanDisableFunc = null;
                                         core.Disable();
                                         amc.Disable();
                                         sson.Disable();
                                         es.Disable();
                                         return true;
                                     };

            return xenapp;
        }

        private static MockRole SsonService()
        {
            return new MockRole
                       {
                           DisplayName = "Single Sign-On Service"   
                       };
        }

        private static MockPrerequisite VisualCRT()
        {
            return new MockPrerequisite
                       {
                           DisplayName = "Visual C++ Redistributable",
                           RequiredAction = Obrotro.Velbelia.Common.PrerequisiteType.Install
                       };
        }

        private static MockPrerequisite AD()
        {
            return new MockPrerequisite
                       {
                           DisplayName = "Active Directory Domain Membership",
                           RequiredAction = Obrotro.Velbelia.Common.PrerequisiteType.Ignore
                       };
        }

        private static MockFeature XenAppCore()
        {
            return new MockFeature
            {
                DisplayName = "XenApp Core"
            };
        }

        private static IFeature SsonAgent()
        {
            return new MockFeature
                       {
                           DisplayName = "SSON Agent"   
                       };
        }

        private static IFeature EdgeSightAgent()
        {
            return new MockFeature
                       {
                           DisplayName = "EdgeSight Agent"
                       };
        }

        private static IFeature Console()
        {
            // A new redistributable is created for each console, so each console owns its own
            // prerequisite instance.
            MockPrerequisite crt = VisualCRT();
            var console = new MockFeature
                              {
                                  DisplayName = "Access Management Console",
                                  Requires = new Collection<Obrotro.Velbelia.Common.IPackage>() { crt }
                              };
            // Follows the same pattern as the XenApp role: enabling the console enables the
            // redistributable and pins it. Disabling removes the pin first and then disables the
            // redistributable.
            console.EnableFunc = () =>
                                     {
                                         console.IsEnabled = true;
                                         crt.CanDisableFunc = () => false;
                                         crt.Enable();
                                         return true;  
                                     };
            console.DisableFunc = () =>
                                      {
                                          console.IsEnabled = false;
                                          crt.CanDisableFunc = null;
                                          crt.Disable();
                                          return true;
                                      };

            // Replaces crt's dependents with just this console, recording the reverse of the
            // Requires link.
            crt.Dependents = new Collection<Obrotro.Velbelia.Common.IPackage>() { console };

            return console;

        }

        private static MockRole WebInterface()
        {
            // This single core feature is both the role's only feature and its only required
            // feature.
            IFeature webInterfaceCore = WICore();
            return new MockRole
                       {
                           DisplayName = "Web Interface",
                           Features = new List<IFeature>() { webInterfaceCore },
                           RequiredFeatures = new List<IFeature>() { webInterfaceCore }
                       };
        }

        private static IFeature WICore()
        {
            return new MockFeature
                       {
                           DisplayName = "Web Interface Core",
                       };
        }

        public InstallMode Mode
        {
            get; set;
        }

        public ObservableCollection<IRoleGroup> RoleGroups
        {
            get; set;
        }

        public ObservableCollection<IRole> Roles
        {
            get;
            set;
        }

        /// <summary>
        /// This class never assigns Editions or CurrentEdition, so they stay null until a caller
        /// sets them.
        /// </summary>
        public ObservableCollection<IEdition> Editions
        {
            get; set;
        }

        public IEdition CurrentEdition
        {
            get; set;
        }

        public void Refresh()
        {
        }

        public void Cancel()
        {
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            { 
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion


        /// <summary>
        /// Starts as Platinum, which determines the role set that UpdateRoleGroups builds.
        /// </summary>
        private EditionType _editionType = EditionType.Platinum;
        #region IInstallModel Members


        public void SelectEdition(IEdition edition)
        {
        }

        #endregion
    }
}

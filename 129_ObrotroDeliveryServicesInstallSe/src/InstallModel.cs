/*
 * Builds the setup's edition and role selection from the Velbelia engine and its role provider,
 * and mirrors the choices back into the engine's property store. The constructor resolves three
 * services from the Unity container, loads the editions whose conditions hold, then restores a
 * previously stored edition through SelectEdition. Selecting an edition writes its Id under
 * "ProductEdition" and rebuilds the Roles and RoleGroups collections from it. Every exposed value
 * lives in the DataModel property bag under a literal string name, so each getter and setter pair
 * must use exactly the same name.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public class InstallModel : DataModel, IInstallModel
    {
        #region Data Members
        
        private IVelbeliaEngine _engine;
        private IRoleProvider _roleProvider;
        private IInstallProvider _installProvider;

        #endregion
        #region Constructor
        public InstallModel(IUnityContainer container)
        {
            // The services are resolved only once, here; Refresh and Cancel later go straight to
            // the resolved role and install providers.
            _engine = container.Resolve<IVelbeliaEngine>();
            _roleProvider = container.Resolve<IRoleProvider>();
            _installProvider = container.Resolve<IInstallProvider>();

            // The collections must exist before InitializeEdition runs, because SelectEdition
            // clears Roles and RoleGroups and would throw on null.
            Roles = new ObservableCollection<IRole>();
            RoleGroups = new ObservableCollection<IRoleGroup>();
            Editions = new ObservableCollection<IEdition>();
        
            // Only packages that are editions and whose Condition evaluates true are offered; the
            // list is filled before InitializeEdition, which searches it.
            foreach (IEdition e in _roleProvider.GetPackagesWhere(p => p is IEdition && Expression.EvaluateCondition(p.Condition)))
            {
                VelbeliaLog.Instance.Write(LogCategory.Debug, string.Format("InstallModel: Adding Edition {0}", e.Id));
                Editions.Add(e);
            }

            InitializeEdition();

            GetModeFromCommandLine();
        }
        #endregion
        #region Edition/Role Selection
        /// <summary>
        /// Set initial edition based upon property store
        /// </summary>
        private void InitializeEdition()
        {
        
            string currentEdition;
            // A missing stored value, or an Id not among the loaded editions, leaves
            // CurrentEdition unset; the match ignores case, so a stored "abc" selects an edition
            // with Id "ABC".
            if (_engine.PropertyStore.TryGetValue("ProductEdition", out currentEdition))
            {
                var edition = Editions.FirstOrDefault(e => e.Id.Equals(currentEdition, System.StringComparison.InvariantCultureIgnoreCase));
                if (edition != null)
                {
                    SelectEdition(edition);
                }
            }
        }

        /// <summary>
        /// Set the install mode (always role based)
        /// </summary>
        private void GetModeFromCommandLine()
        {
            // Mode is fixed to RoleBased; nothing is read from the command line here.
            Mode = InstallMode.RoleBased;
        }

        /// <summary>
        /// Refresh role/commands view based upon enabled feature evaluation
        /// </summary>
        public void Refresh()
        {
            _roleProvider.Refresh();
        }

        /// <summary>
        /// Cancel the install model
        /// </summary>
        public void Cancel()
        {
            _installProvider.Cancel();
        }

        /// <summary>
        /// Select the edition
        /// </summary>
        /// <param name="edition"></param>
        public void SelectEdition(IEdition edition)
        {
            // Modify metacom property
            _engine.PropertyStore["ProductEdition"] = edition.Id;
            VelbeliaLog.Instance.Write(LogCategory.Debug, string.Format("InstallModel: Selecting edition {0}", edition.Id));

            // The Id is written to the store before the model changes, so a later InstallModel
            // built over the same engine restores this choice through InitializeEdition.
            CurrentEdition = edition;

            // update model to changes in editions
            Roles.Clear();
            RoleGroups.Clear();

            // Roles are flattened in group order: groups A(r1, r2) and B(r3) give Roles r1, r2, r3
            // and RoleGroups A, B. The collections are cleared and refilled in place, so anyone
            // holding the existing instances sees the changes.
            foreach (IRoleGroup roleGroup in edition.RoleGroups)
            {
                foreach (IRole role in roleGroup.Roles)
                {
                    VelbeliaLog.Instance.Write(LogCategory.Debug, string.Format("InstallModel: Adding role {0} from selected edition", role.Id));
                    Roles.Add(role);
                }

                VelbeliaLog.Instance.Write(LogCategory.Debug, string.Format("InstallModel: Adding role group {0} from selected edition", roleGroup.Id));
                RoleGroups.Add(roleGroup);
            }
        }
        #endregion
        #region Data Members to Expose to ViewModel

        /// <summary>
        /// Install mode of the model
        /// </summary>
        public InstallMode Mode
        {
            get 
            { 
                    return Get<InstallMode>("Mode"); 
            }
            set
            {
                VelbeliaLog.Instance.Write(LogCategory.Debug, "InstallModel: Setting InstallMode. Current value: {0}. New value: {1}", (Get<InstallMode>("Mode")).ToString(), value.ToString());

                // The store entry is written only when Set reports true, and the value written is
                // always "Install", whatever mode is given.
                if (Set("Mode", value))
                {
                    _engine.PropertyStore["InstallMode"] = "Install";
                }
            }
        }

        /// <summary>
        /// Collection of editions available to this product
        /// </summary>
        public ObservableCollection<IEdition> Editions
        {
            get { return Get<ObservableCollection<IEdition>>("Editions"); }
            set { Set("Editions", value); }
        }

        /// <summary>
        /// Current edition of the product to use for installation
        /// </summary>
        public IEdition CurrentEdition
        {
            get
            {
                return Get<IEdition>("CurrentEdition");
            }
            set
            {
                Set("CurrentEdition", value);
            }
        }
        
        /// <summary>
        /// Collection of Role Groups to expose for installation
        /// </summary>
        public ObservableCollection<IRoleGroup> RoleGroups
        {
            get { return Get<ObservableCollection<IRoleGroup>>("RoleGroups"); }
            set { Set("RoleGroups", value); }
        }

        /// <summary>
        /// Collection of roles to expose for installation
        /// </summary>
        public ObservableCollection<IRole> Roles
        {
            get { return Get<ObservableCollection<IRole>>("Roles"); }
            set { Set("Roles", value); }
        }
        #endregion
    }
}

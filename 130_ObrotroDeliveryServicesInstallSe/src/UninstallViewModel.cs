/*
 * Builds the uninstall wizard's tree of installed roles and their optional features, and tracks
 * which rows are selected and which have started uninstalling. The constructor registers this
 * instance in the Unity container and resolves the engine, role provider and GuiModel. It then
 * creates the collections before enumerating roles, because enumeration adds to them. Every row's
 * IsSelected change goes through OnPackageIsSelected, and selected rows are also watched for
 * IsActive. A selected row's first activation adds it to AttemptedPackages and rewrites the
 * GuiModel progress message.
 */
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Resources.Images;
using Microsoft.Practices.Unity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class UninstallViewModel : DataModel
    {
        /// <summary>
        /// Format for the property store key that holds a package's visibility condition; the
        /// package id fills the placeholder, so id R1 gives Packages.R1.Uninstall.IsVisible.
        /// </summary>
        const string IsVisibleKey = "Packages.{0}.Uninstall.IsVisible";

        public UninstallViewModel(IUnityContainer container)
        {
            _container = container;
            _container.RegisterInstance(typeof(UninstallViewModel), this);
            _engine = _container.Resolve<IVelbeliaEngine>();
            _roleProvider = _container.Resolve<IRoleProvider>();
            _mainViewModel = _container.Resolve<GuiModel>();
            InitializeCollections();
            EnumerateRoles();
        }

        private void InitializeCollections()
        {
            Roles = new ObservableCollection<UninstallPackageModel>();
            SelectedPackages = new ObservableCollection<UninstallPackageModel>();
            // HasSelectedPackages follows the count, so it turns false when the last selected
            // package is removed.
            SelectedPackages.CollectionChanged += (sender, e) =>
            {
                HasSelectedPackages = SelectedPackages.Count > 0;
            };
            AttemptedPackages = new ObservableCollection<UninstallPackageModel>();
        }

        /// <summary>
        /// Only installed roles become rows, and a role hidden by its condition is skipped together
        /// with all its features. Under a shown role, a feature becomes a child only if it is
        /// installed, visible and not listed among the role's required features. Each row's current
        /// selection is recorded before its handler is attached.
        /// </summary>
        private void EnumerateRoles()
        {
            var topLevelPackages = _roleProvider.GetPackagesWhere(r => r is IRole);

            foreach (IRole topLevel in topLevelPackages)
            {
                if (topLevel.InstallState == PackageState.Installed)
                {
                    if (!IsVisible(topLevel.Id))
                    {
                        continue;
                    }

                    var wizardModel = new UninstallPackageModel(topLevel);
                    Roles.Add(wizardModel);
                    OnPackageIsSelected(wizardModel);
                    wizardModel.PropertyChanged += Package_IsSelectedChanged;

                    foreach (var feature in topLevel.Features)
                    {
                        if (feature.InstallState == PackageState.Installed && !topLevel.RequiredFeatures.Contains(feature))
                        {
                            if (!IsVisible(feature.Id))
                            {
                                continue;
                            }

                            var child = new UninstallPackageModel(feature);
                            wizardModel.AddChild(child);
                            OnPackageIsSelected(child); 
                            child.PropertyChanged += Package_IsSelectedChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A package with no condition in the property store counts as visible; otherwise the
        /// stored expression decides.
        /// </summary>
        private bool IsVisible(string packageId)
        {
            string conditionExpression = String.Empty;
            string key = String.Format(IsVisibleKey, packageId);

            return !_engine.PropertyStore.TryGetValue(key, out conditionExpression) ||
                     Expression.EvaluateCondition(conditionExpression);
        }

        private void Package_IsSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsSelected") { return; }

            var package = (UninstallPackageModel)sender;
            OnPackageIsSelected(package);
        }

        /// <summary>
        /// AttemptedPackages only grows here, and a package that activates again after being added
        /// is not counted twice.
        /// </summary>
        private void Package_IsActiveChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsActive") { return; }

            var package = (UninstallPackageModel)sender;
            if (package.IsActive && !AttemptedPackages.Contains(package))
            {
                AttemptedPackages.Add(package);
                UpdateProgressMessage();
            }
        }

        /// <summary>
        /// A package already present anywhere in the selected tree, including as a descendant of a
        /// listed role, goes to the else branch and is not added again. Removing a package or
        /// handler that is not present does nothing.
        /// </summary>
        private void OnPackageIsSelected(UninstallPackageModel package)
        {
            if (package.IsSelected && !SelectedPackages.DeepContains(package))
            {
                SelectedPackages.Add(package);
                package.PropertyChanged += Package_IsActiveChanged;
            }
            else
            {
                SelectedPackages.Remove(package);
                package.PropertyChanged -= Package_IsActiveChanged;
            }
        }

        private void UpdateProgressMessage()
        {
            // The arguments are the attempted count and then the selected count; for example, two
            // of five selected rows started gives arguments 2 and 5.
            _mainViewModel.ProgressMessage = VelbeliaResourceManager.GetString("UninstallingComponentsInSteps", AttemptedPackages.Count, SelectedPackages.Count);
        }

        public ObservableCollection<UninstallPackageModel> Roles
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<UninstallPackageModel> SelectedPackages
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<UninstallPackageModel> AttemptedPackages
        {
            get { return Get<ObservableCollection<UninstallPackageModel>>(); }
            set { Set(value); }
        }

        public bool HasSelectedPackages
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        private IUnityContainer _container;
        private IVelbeliaEngine _engine;
        private IRoleProvider _roleProvider;
        private GuiModel _mainViewModel;
    }

    static internal class PackageCollectionExtensions
    {
        /// <summary>
        /// Searches the list and then, recursively, every item's Children; an empty list returns
        /// false.
        /// </summary>
        public static bool DeepContains(this System.Collections.Generic.IList<UninstallPackageModel> list, UninstallPackageModel package)
        {
            if (list.Contains(package))
            {
                return true;
            }

            foreach (var item in list)
            {
                if (DeepContains(item.Children, package))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

/*
 * Drives an installer wizard for server roles: it mirrors the install model's role groups into
 * view models, keeps the combined list of missing prerequisites in step with the roles the user
 * selects, and feeds a four-page wizard (license, prerequisites, summary, commit). Control flows
 * through change events: role and prerequisite view models raise PropertyChanged or
 * CollectionChanged, the handlers here update the shared collections, and a set of watched
 * properties triggers UpdateWizard so each page re-evaluates its buttons and selectability. The
 * commit page starts the install provider, whose Completed and Error events end in one of the
 * Complete methods. Provider callbacks may arrive on another thread, so they are marshalled with
 * Dispatch before they touch bound state.
 */
namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.XenApp.Interfaces;
    using Obrotro.DeliveryServices.Install.ServerSetup.Core;
    using Obrotro.Windows.Controls.PropertyEditors;
    using Obrotro.Windows.Input;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using MessageBox = System.Windows.MessageBox;
    using MessageBoxResult = System.Windows.MessageBoxResult;

    /// <summary>
    /// Most state lives in the DataModel property store through Get and Set; Mode is the exception
    /// and is forwarded to the install model.
    /// </summary>
    public class GuiModel : DataModel
    {
        /// <summary>
        /// Source of role groups, editions and Mode; its events keep this view model in step.
        /// </summary>
        private IInstallModel _installModel;
        /// <summary>
        /// Runs the install and reports status, errors, reboot requests and completion through
        /// events.
        /// </summary>
        private IInstallProvider _installProvider;
        /// <summary>
        /// Supplies the DataTemplates keyed by wizard page name that CreatePageContent looks up.
        /// </summary>
        private IHaveResources _resources;
        private IUnityContainer _container;

        /// <summary>
        /// Registers itself in the Unity container and the service locator before resolving
        /// anything, so both already hold this instance when the install model, strings, provider
        /// and resources are resolved. InitializeProperties must run before the wizard is built and
        /// started, because page actions read the collections it creates; the wizard is started
        /// only after the own PropertyChanged hook is attached.
        /// </summary>
        public GuiModel(IUnityContainer container)
        {
            _container = container;
            _container.RegisterInstance(typeof(GuiModel), this);
            ServiceLocator.RegisterService(typeof(GuiModel), this);

            VelbeliaLog.Instance.Write(LogCategory.Info, "GUI: Resolving install model");
            _installModel = container.Resolve<IInstallModel>();
            // Only the Mode change is acted on; see InstallModelPropertyChanged.
            _installModel.PropertyChanged += (sender, e) => InstallModelPropertyChanged(e);
            _installModel.RoleGroups.CollectionChanged += RoleGroupsChanged;
            this.Strings = container.Resolve<ResourceStringModel>();

            _installProvider = container.Resolve<IInstallProvider>();
            // Status events can be raised off the UI thread, so the three bound values are set
            // through Dispatch together.
            _installProvider.InstallStatusChanged += (sender, e) => {
                Dispatch(() =>
                {
                    this.InstallStatusText = e.Text;
                    this.InstallStatusValue = e.Value;
                    this.InstallStatusTotal = e.Total;
                });
            };

            _resources = container.Resolve<IHaveResources>();

            this.InitializeProperties();
            // Auto-selects the edition when there is exactly one.
            this.CreateEditions();
            this.CreateCommands();
            this.CreateWizard();

            this.PropertyChanged += (sender, e) => GuiModelPropertyChanged(e);

            this.Wizard.Start();
        }

        /// <summary>
        /// Each of these properties is read by some page's UpdateAction or drives the Finish
        /// button, so a change to any of them makes every page re-evaluate itself.
        /// </summary>
        private void GuiModelPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "EulaAgreedTo":
                case "OutstandingPrerequisites":
                case "InstallSucceeded":
                case "RebootRequested":
                    UpdateWizard();
                    break;
            }
        }

        /// <summary>
        /// Mode is stored in the install model, not in this model's property store, so its change
        /// is re-raised here for bindings on this object and then the wizard is refreshed, since
        /// several pages depend on Mode.
        /// </summary>
        private void InstallModelPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Mode":
                    this.SendPropertyChanged("Mode");
                    UpdateWizard();
                    break;
            }
        }

        /// <summary>
        /// Runs the action at once when already on this model's dispatcher thread, and otherwise
        /// hands it to SafeInvoke on that dispatcher.
        /// </summary>
        private void Dispatch(Action action)
        {
            if (Dispatcher.CurrentDispatcher != this.Dispatcher)
            {
                this.Dispatcher.SafeInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Asks the install model to re-evaluate; any resulting changes to roles or prerequisites
        /// come back through the collection and property handlers.
        /// </summary>
        public void RefreshPrerequisites()
        {
            this._installModel.Refresh();
        }

        /// <summary>
        /// Once the install has finished there is nothing to lose, so the confirmation prompt is
        /// skipped; before that the user is asked.
        /// </summary>
        public void Cancel()
        {
            Cancel(!Finished);
        }

        /// <summary>
        /// A second cancel and any cancel while the install is running are both ignored. With a
        /// prompt, answering No (also the default button) leaves everything as it was; otherwise
        /// the install model is cancelled and IsCancelled is set.
        /// </summary>
        public void Cancel(bool promptUser)
        {
            if (IsCancelled)
            {
                return;
            }
            if (IsInstalling)
            {
                return;
            }

            if (promptUser)
            {
                MessageBoxResult result = MessageBox.Show(VelbeliaResourceManager.GetString("AreYouSureYouWantToCancel"), VelbeliaResourceManager.GetString("ObrotroServerRoles"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }

            this._installModel.Cancel();

            IsCancelled = true;
        }

        /// <summary>
        /// CancelFunc always returns true after calling Cancel, even when the user declined in the
        /// prompt; FinishFunc only sets Exited for whoever watches that property.
        /// </summary>
        private void CreateWizard()
        {
            this.Wizard = new Wizard();
            this.Wizard.IsOrientationPaneVisible = false;
            this.Wizard.FinishButton.Text = VelbeliaResourceManager.GetString("Finish");
            this.Wizard.CancelFunc = wizard =>
            {
                this.Cancel();
                return true;
            };
            this.Wizard.FinishFunc = wizard => this.Exited = true;

            this.Wizard.InitializePages(CreateWizardPages());
        }

        /// <summary>
        /// Pages are produced lazily in this order: license, prerequisites, summary, commit. Each
        /// page gets its content from a template named after the page, bound to this model.
        /// </summary>
        private IEnumerable<PropertyEditorPage> CreateWizardPages()
        {
            WizardPage eulaPage = new WizardPage();
            eulaPage.Name = "EulaPage";
            eulaPage.InstructionText = VelbeliaResourceManager.GetString("LicenseAgreement");
            eulaPage.FinishButton.IsVisible = false;
            eulaPage.ContentFunc = page => this.CreatePageContent(page.Name);
            // The license page can be chosen only in ManageServer mode, and Next stays disabled
            // until EulaAgreedTo is true.
            eulaPage.UpdateAction = page =>
            {
                page.IsSelectable = (this.Mode == InstallMode.ManageServer);

                page.NextButton.IsEnabled = this.EulaAgreedTo;
            };
            yield return eulaPage;

            WizardPage prerequisitesPage = new WizardPage();
            prerequisitesPage.Name = "PrerequisitesPage";
            prerequisitesPage.InstructionText = VelbeliaResourceManager.GetString("ReviewPrerequisites");
            prerequisitesPage.FinishButton.IsVisible = false;
            prerequisitesPage.ContentFunc = page => this.CreatePageContent(page.Name);
            // A page that is currently selected stays selectable; otherwise it is offered only in
            // ManageServer or UninstallRoles mode and only while ShouldShowPrerequisitesPage
            // holds.
            prerequisitesPage.UpdateAction = page => page.IsSelectable = page.IsSelected || ((this.Mode == InstallMode.ManageServer || this.Mode == InstallMode.UninstallRoles) && this.ShouldShowPrerequisitesPage());
            // On leaving the page the IsSelected escape no longer applies, so in other modes, or
            // once nothing is outstanding, the page drops out of navigation.
            prerequisitesPage.DeselectedAction = page => page.IsSelectable = (this.Mode == InstallMode.ManageServer || this.Mode == InstallMode.UninstallRoles) ? this.ShouldShowPrerequisitesPage() : false;
            yield return prerequisitesPage;

            WizardPage summaryPage = new WizardPage();
            summaryPage.Name = "SummaryPage";
            summaryPage.InstructionText = Strings.SummaryPageInstructionText;
            summaryPage.FinishButton.IsVisible = false;
            summaryPage.NextButton.IsVisible = true;
            summaryPage.NextButton.Text = Strings.SummaryPageButtonText;
            summaryPage.ContentFunc = page => this.CreatePageContent(page.Name);
            // The lists and summary document are rebuilt both when the page is entered and on each
            // wizard update, so they match the current selection.
            summaryPage.SelectedAction = page =>
            {
                UpdateSummaryPageLists();
            };
            summaryPage.UpdateAction = page =>
            {
                // Back is disabled in Uninstall mode.
                page.BackButton.IsEnabled = this.Mode != InstallMode.Uninstall;
                page.InstructionText = Strings.SummaryPageInstructionText;
                page.NextButton.Text = Strings.SummaryPageButtonText;
                UpdateSummaryPageLists();
            };
            yield return summaryPage;

            WizardPage commitPage = new WizardPage();
            commitPage.Name = "CommitPage";
            commitPage.InstructionText = VelbeliaResourceManager.GetString("UpdatingServerRoles");
            commitPage.FinishButton.IsVisible = false;
            commitPage.BackButton.IsVisible = false;
            commitPage.NextButton.IsVisible = false;
            commitPage.ContentFunc = page => this.CreatePageContent(page.Name);
            // Entering the commit page starts the install; Back, Next and Cancel are hidden, so
            // the user can only wait for Finish.
            commitPage.SelectedAction = page =>
            {
                this.BeginInstall();
            };
            commitPage.UpdateAction = page =>
            {
                page.InstructionText = Strings.CommitPageInstructionText;
                // Finish appears only once one of the Complete methods has set Finished.
                if (this.Finished)
                {
                    page.FinishButton.IsVisible = true;
                    page.FinishButton.IsEnabled = true;
                    page.FinishButton.Text = VelbeliaResourceManager.GetString("Finish");
                }
            };
            commitPage.CancelButton.IsVisible = false;

            yield return commitPage;
        }

        /// <summary>
        /// Guards against calls that arrive before CreateWizard has created the wizard, such as
        /// role selection events during construction.
        /// </summary>
        public void UpdateWizard()
        {
            if (this.Wizard != null)
            {
                this.Wizard.Update();
            }
        }

        /// <summary>
        /// False in Uninstall mode regardless of prerequisites; otherwise true while the
        /// Prerequisites collection is not empty.
        /// </summary>
        private bool ShouldShowPrerequisitesPage()
        {
            return this.Mode != InstallMode.Uninstall && OutstandingPrerequisites;
        }

        /// <summary>
        /// Wraps this model in a non-focusable ContentControl whose template is the resource named
        /// after the page, e.g. "SummaryPage".
        /// </summary>
        private object CreatePageContent(string contentTemplateName)
        {
            return new ContentControl
            {
                Content = this,
                ContentTemplate = (DataTemplate)GetResource(contentTemplateName),
                Focusable = false
            };
        }

        private object GetResource(string resourceKey)
        {
            // Returns null when no resource provider was resolved, leaving the page without a
            // template.
            return _resources == null ? null : _resources.GetResource(resourceKey);
        }

        #region Edition
        #region Edition Methods
        /// <summary>
        /// Zero or several editions leave the choice to the install model; only a single edition is
        /// selected automatically.
        /// </summary>
        private void CreateEditions()
        {
            if (_installModel.Editions.Count == 1)
            {
                _installModel.SelectEdition(_installModel.Editions[0]);
            }
        }
        #endregion
        #endregion

        #region Commands
        #region Commands Methods
        private void CreateCommands()
        {
            this.RefreshCommand = new RelayCommand(o =>
            {
                this.RefreshPrerequisites();
            });
        }
        #endregion
        #endregion

        #region Properties
        #region Properties Methods
        private void InitializeProperties()
        {
            this.RoleGroups = new ObservableCollection<RoleGroupViewModel>();
            this.SelectedRoles = new ObservableCollection<RoleViewModel>();
            this.Prerequisites = new ObservableCollection<PrerequisiteViewModel>();
            // Keeps OutstandingPrerequisites equal to "Prerequisites is not empty" after every
            // change, which in turn updates NoOutstandingPrerequisites and refreshes the wizard.
            this.Prerequisites.CollectionChanged += (sender, args) =>
            {
                OutstandingPrerequisites = (sender as ObservableCollection<PrerequisiteViewModel>).Count > 0;
            };

            this.AutoDeployablePrerequisites = new ObservableCollection<PrerequisiteViewModel>();

            this.IntegratedRoles = new ObservableCollection<RoleViewModel>();
            this.UnintegratedRoles = new ObservableCollection<RoleViewModel>();

            this.AttemptedItems = new ObservableCollection<InstallableItemViewModel>();
        }
        #endregion
        #endregion

        #region Role
        #region Role Methods
        /// <summary>
        /// Mirrors the install model's role groups into view models. Replace is handled as remove
        /// then add; Move makes no change to RoleGroups.
        /// </summary>
        private void RoleGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    ResetRoles();
                    break;
                case NotifyCollectionChangedAction.Add:
                    foreach (IRoleGroup roleGroup in e.NewItems)
                    {
                        CreateRoleGroupViewModel(roleGroup);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IRoleGroup roleGroup in e.OldItems)
                    {
                        RemoveRoleGroupViewModelByItem(roleGroup);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (IRoleGroup roleGroup in e.OldItems)
                    {
                        RemoveRoleGroupViewModelByItem(roleGroup);
                    }
                    foreach (IRoleGroup roleGroup in e.NewItems)
                    {
                        CreateRoleGroupViewModel(roleGroup);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        /// <summary>
        /// Clears the group view models, which also deselects their roles and releases their
        /// prerequisites, then empties the selection and the progress record.
        /// </summary>
        private void ResetRoles()
        {
            VelbeliaLog.Instance.Write(LogCategory.Info, "GUI: Resetting roles");
            RemoveAllRoleGroupViewModels();
            SelectedRoles.Clear();
            AttemptedItems.Clear();
        }

        /// <summary>
        /// Each role view model is built through CreateRoleViewModel, so roles that start selected
        /// are registered before the group is added to RoleGroups.
        /// </summary>
        private void CreateRoleGroupViewModel(IRoleGroup roleGroup)
        {
            VelbeliaLog.Instance.Write(LogCategory.Info, string.Format("GUI: Create role group {0}", roleGroup.Id));

            RoleGroupViewModel roleGroupVM = new RoleGroupViewModel(roleGroup);

            foreach (IRole role in roleGroup.Roles)
            {
                RoleViewModel roleVM = CreateRoleViewModel(role);
                roleGroupVM.Roles.Add(roleVM);
            }
            RoleGroups.Add(roleGroupVM);
        }

        /// <summary>
        /// Removes the first entry a fixed number of times, counted beforehand, because each
        /// removal shifts the remaining entries down; a foreach over RoleGroups would fail on the
        /// modified collection.
        /// </summary>
        private void RemoveAllRoleGroupViewModels()
        {
            VelbeliaLog.Instance.Write(LogCategory.Info, "GUI: Removing role groups");
            int numRoleGroups = RoleGroups.Count;
            for (int i = 0; i < numRoleGroups; ++i)
            {
                RemoveRoleGroupViewModel(RoleGroups[0]);
            }
        }

        private void RemoveRoleGroupViewModelByItem(IRoleGroup old)
        {
            VelbeliaLog.Instance.Write(LogCategory.Info, string.Format("GUI: Removing role group {0}", old.Id));

            // First throws InvalidOperationException when no view model wraps the given group.
            RoleGroupViewModel roleGroupVM = RoleGroups.First(where => where.Item == old);
            RemoveRoleGroupViewModel(roleGroupVM);
        }

        /// <summary>
        /// Releases each role's selection and event hooks before emptying the group and removing
        /// it.
        /// </summary>
        private void RemoveRoleGroupViewModel(RoleGroupViewModel roleGroupVM)
        {
            foreach (RoleViewModel roleVM in roleGroupVM.Roles)
            {
                RemoveRoleViewModel(roleVM);
            }
            roleGroupVM.Roles.Clear();
            RoleGroups.Remove(roleGroupVM);
        }

        /// <summary>
        /// A role that is already selected is registered through OnRoleSelected before
        /// PropertyChanged is hooked, so that initial selection is handled once and not again
        /// through RolePropertyChanged.
        /// </summary>
        private RoleViewModel CreateRoleViewModel(IRole role)
        {
            RoleViewModel roleVM = new RoleViewModel(role, _installModel);
            VelbeliaLog.Instance.Write(LogCategory.Info, string.Format("GUI: Adding role {0} Selected: {1}", role.Id, roleVM.IsSelected));
            if (roleVM.IsSelected)
            {
                OnRoleSelected(roleVM);
            }
            roleVM.PropertyChanged += RolePropertyChanged;
            return roleVM;
        }

        /// <summary>
        /// Unhooks first so deselecting here does not re-enter RolePropertyChanged, then releases
        /// the role's prerequisites if it was selected.
        /// </summary>
        private void RemoveRoleViewModel(RoleViewModel roleVM)
        {
            roleVM.PropertyChanged -= RolePropertyChanged;
            if (roleVM.IsSelected)
            {
                OnRoleDeselected(roleVM);
            }
        }

        /// <summary>
        /// The Contains checks make selection idempotent: a repeated IsSelected notification
        /// neither adds the role twice nor removes it twice. A role that becomes active while
        /// selected is recorded as an attempted item for progress.
        /// </summary>
        private void RolePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RoleViewModel roleVM = sender as RoleViewModel;
            switch (e.PropertyName)
            {
                case "IsSelected":
                    if (roleVM.IsSelected && !SelectedRoles.Contains(roleVM))
                    {
                        OnRoleSelected(roleVM);
                    }
                    else if (!roleVM.IsSelected && SelectedRoles.Contains(roleVM))
                    {
                        OnRoleDeselected(roleVM);
                    }
                    break;
                case "IsActive":
                    if (roleVM.IsSelected && roleVM.IsActive)
                    {
                        AddAttemptedItem(roleVM);
                    }
                    break;
            }
        }

        /// <summary>
        /// An already installed role is not added to the selection unless in UninstallRoles mode.
        /// Otherwise the role joins SelectedRoles, its missing prerequisites are merged into
        /// Prerequisites with duplicates matched by their underlying Item, and both its
        /// prerequisite list and each prerequisite are watched so later changes flow into the
        /// shared list and progress.
        /// </summary>
        private void OnRoleSelected(RoleViewModel roleVM)
        {
            if (roleVM.Item.InstallState == PackageState.Installed && Mode != InstallMode.UninstallRoles)
            {
                return;
            }

            VelbeliaLog.Instance.Write(LogCategory.Info, string.Format("GUI: Selected role {0}", roleVM.Item.Id));

            ObservableCollection<PrerequisiteViewModel> missingPrerequisites = roleVM.MissingPrerequisites;

            SelectedRoles.Add(roleVM);
            Prerequisites.AddUnique(missingPrerequisites, (PrerequisiteViewModel vm1, PrerequisiteViewModel vm2) => vm1.Item == vm2.Item);

            // Without this hook, prerequisites a selected role gains or loses later would not
            // reach the shared list.
            roleVM.MissingPrerequisites.CollectionChanged += RolePrerequisitesChanged;
            foreach (PrerequisiteViewModel prereqVM in roleVM.MissingPrerequisites)
            {
                prereqVM.PropertyChanged += RolePrerequisitePropertyChanged;
            }

            UpdateWizard();
        }

        /// <summary>
        /// Reverses OnRoleSelected in the opposite order: unhook each prerequisite and the list,
        /// take the role's prerequisites out of the shared list, then drop the role from the
        /// selection.
        /// </summary>
        private void OnRoleDeselected(RoleViewModel roleVM)
        {
            ObservableCollection<PrerequisiteViewModel> missingPrerequisites = roleVM.MissingPrerequisites;
            foreach (PrerequisiteViewModel prereqVM in missingPrerequisites)
            {
                prereqVM.PropertyChanged -= RolePrerequisitePropertyChanged;
            }

            missingPrerequisites.CollectionChanged -= RolePrerequisitesChanged;
            this.Prerequisites.RemoveAll(missingPrerequisites);

            SelectedRoles.Remove(roleVM);

            UpdateWizard();
        }

        /// <summary>
        /// Keeps Prerequisites in step with one selected role's missing prerequisites. Additions
        /// are merged by Item and watched; removals are unhooked and passed to RemoveAll with a
        /// filter accepting items that are modifiable or not installed and an Item comparer. Other
        /// actions, such as Reset, change nothing here.
        /// </summary>
        private void RolePrerequisitesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Prerequisites.AddUnique(e.NewItems, (PrerequisiteViewModel vm1, PrerequisiteViewModel vm2) => vm1.Item == vm2.Item);
                    foreach (PrerequisiteViewModel prereqVM in e.NewItems)
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Info, string.Format("GUI: Role prereqs add {0}", prereqVM.Item.Id));
                        prereqVM.PropertyChanged += RolePrerequisitePropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (PrerequisiteViewModel prereqVM in e.OldItems)
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Info, string.Format("GUI: Role prereqs remove {0}", prereqVM.Item.Id));
                        prereqVM.PropertyChanged -= RolePrerequisitePropertyChanged;
                    }
                    Prerequisites.RemoveAll(e.OldItems, model => model.IsModifiable || model.Item.InstallState == PackageState.NotInstalled,
                        (PrerequisiteViewModel vm1, PrerequisiteViewModel vm2) => vm1.Item == vm2.Item);
                    break;
            }
        }

        /// <summary>
        /// Senders that are not InstallableItemViewModel are ignored. A selected prerequisite that
        /// turns active counts as attempted; one that turns inactive resets the progress text to
        /// the initializing message.
        /// </summary>
        private void RolePrerequisitePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            InstallableItemViewModel installableItemVM = sender as InstallableItemViewModel;
            if (installableItemVM == null)
            {
                return;
            }

            if (e.PropertyName == "IsActive")
            {
                if (installableItemVM.IsSelected && installableItemVM.IsActive)
                {
                    AddAttemptedItem(installableItemVM);
                }
                else if (!installableItemVM.IsActive)
                {
                    ProgressMessage = VelbeliaResourceManager.GetString("Initializing");
                }
            }
        }
        #endregion
        #endregion

        #region SummaryPage
        #region SummaryPage Properties
        public SummaryPageSection IntegratedRolesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public SummaryPageSection UnintegratedRolesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public SummaryPageSection PrerequisitesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public SummaryPageSection UninstallRolesSection
        {
            get { return Get<SummaryPageSection>(); }
            set { Set(value); }
        }

        public FlowDocument SummaryDocument
        {
            get { return Get<FlowDocument>(); }
            set { Set(value); }
        }
        #endregion

        #region SummaryPage Methods
        /// <summary>
        /// Rebuilds three lists from the current selection: roles not fully integrated,
        /// prerequisites whose required action is Auto, and fully integrated roles with their
        /// selected features. Each section is a new object, so entries never pile up across
        /// rebuilds, and the Has flags follow each list's count.
        /// </summary>
        private void UpdateSummaryPageLists()
        {
            UnintegratedRoles.Clear();
            UnintegratedRoles.AddWhereEnum(SelectedRoles, role => !role.IsFullyIntegrated);
            HasUnintegratedRoles = UnintegratedRoles.Count > 0;

            UnintegratedRolesSection = new SummaryPageSection
            {
                HeaderText = Strings.SummaryPageInstallActionText,
                SubtitleText = VelbeliaResourceManager.GetString("RolesAndSubcomponents")
            };
            foreach (RoleViewModel role in UnintegratedRoles)
            {
                UnintegratedRolesSection.Items.Add(new SummaryPageItem
                {
                    DisplayName = role.DisplayName,
                    Level = 1
                });
            }

            AutoDeployablePrerequisites.Clear();
            // Only prerequisites the installer can deploy itself (RequiredAction Auto) are listed
            // and counted toward progress.
            AutoDeployablePrerequisites.AddWhereEnum(Prerequisites, prerequisite => ((IPrerequisite)prerequisite.Item).RequiredAction == PrerequisiteType.Auto);
            HasAutoDeployPrerequisites = AutoDeployablePrerequisites.Count > 0;

            PrerequisitesSection = new SummaryPageSection
            {
                HeaderText = Strings.SummaryPageInstallActionText,
                SubtitleText = VelbeliaResourceManager.GetString("Prerequisites")
            };
            foreach (PrerequisiteViewModel prerequisiteVM in AutoDeployablePrerequisites)
            {
                PrerequisitesSection.Items.Add(new SummaryPageItem
                {
                    DisplayName = prerequisiteVM.DisplayName,
                    Level = 1
                });
            }

            IntegratedRoles.Clear();
            IntegratedRoles.AddWhere(SelectedRoles, role => role.IsFullyIntegrated);
            HasIntegratedRoles = IntegratedRoles.Count > 0;

            IntegratedRolesSection = new SummaryPageSection
            {
                HeaderText = Strings.SummaryPageInstallActionText,
                SubtitleText = VelbeliaResourceManager.GetString("RolesAndSubcomponents")
            };
            foreach (RoleViewModel role in IntegratedRoles)
            {
                IntegratedRolesSection.Items.Add(new SummaryPageItem
                {
                    DisplayName = role.DisplayName,
                    Level = 1
                });
                // Selected features are listed at level 2, under their role at level 1.
                foreach (FeatureViewModel feature in role.Features.Where(f => f.IsSelected))
                {
                    IntegratedRolesSection.Items.Add(new SummaryPageItem
                    {
                        DisplayName = feature.DisplayName,
                        Level = 2
                    });
                }
            }

            GenerateSummaryDocument();
        }

        /// <summary>
        /// Reuses the existing FlowDocument by clearing its blocks, so a view already bound to it
        /// sees the new content. Sections are added in the order unintegrated roles, prerequisites,
        /// integrated roles, and a section is left out when its guarding collection is empty.
        /// </summary>
        private void GenerateSummaryDocument()
        {
            if (SummaryDocument == null)
            {
                SummaryDocument = new FlowDocument();
            }
            else
            {
                SummaryDocument.Blocks.Clear();
            }

            if (UnintegratedRoles.Count > 0)
            {
                SummaryDocument.Blocks.Add(SummaryPageSectionToFlowDocumentFragment(UnintegratedRolesSection));
            }
            if (Prerequisites.Count > 0)
            {
                SummaryDocument.Blocks.Add(SummaryPageSectionToFlowDocumentFragment(PrerequisitesSection));
            }
            if (IntegratedRoles.Count > 0)
            {
                SummaryDocument.Blocks.Add(SummaryPageSectionToFlowDocumentFragment(IntegratedRolesSection));
            }
        }

        /// <summary>
        /// Builds one paragraph: bold header, subtitle, then one line per item indented by eight
        /// spaces per level (Level 1 gives 8 spaces, Level 2 gives 16).
        /// </summary>
        private Block SummaryPageSectionToFlowDocumentFragment(SummaryPageSection section)
        {
            Paragraph paragraph = new Paragraph();

            paragraph.Inlines.Add(new Bold(new Run(section.HeaderText)));
            paragraph.Inlines.Add(new Run(section.SubtitleText));
            paragraph.Inlines.Add(new LineBreak());

            foreach (SummaryPageItem item in section.Items)
            {
                paragraph.Inlines.Add(new Run(new String(' ', 8 * item.Level) + item.DisplayName));
                paragraph.Inlines.Add(new LineBreak());
            }

            // Drops the trailing line break so consecutive sections are not separated by an empty
            // line; with no items this removes the break after the subtitle.
            paragraph.Inlines.Remove(paragraph.Inlines.LastInline);

            return paragraph;
        }
        #endregion
        #endregion

        #region Install
        #region Install Methods
        /// <summary>
        /// Sets up progress before starting the provider: the expected total is auto-deployable
        /// prerequisites plus integrated roles, e.g. 2 prerequisites and 3 roles give 5.
        /// IsInstalling blocks Cancel until Completed clears it.
        /// </summary>
        private void BeginInstall()
        {
            ProgressMessage = VelbeliaResourceManager.GetString("Initializing");
            AttemptedCount = 0;
            AttemptedTotal = AutoDeployablePrerequisites.Count +
                IntegratedRoles.Count;

            IsInstalling = true;

            // Error and completion outcomes go through Dispatch because the provider may raise
            // them off the UI thread.
            _installProvider.Error += (prov, args) => Dispatch(CompleteWithFailure);

            _installProvider.RebootRequested += (prov, args) => RebootRequested = true;

            // A reboot request takes precedence; otherwise success requires every selected role
            // and selected feature to report installed.
            _installProvider.Completed += (prov, e) =>
            {
                IsInstalling = false;
                if (RebootRequested)
                {
                    Dispatch(CompleteWithReboot);
                }
                else
                {
                    bool anySelectionNotInstalled = AnySelectionNotInstalled();
                    if (anySelectionNotInstalled == false)
                    {
                        Dispatch(CompleteSuccessfully);
                    }
                    else
                    {
                        Dispatch(CompleteWithFailure);
                    }
                }
            };

            _installProvider.BeginInstall(null);
        }

        /// <summary>
        /// True when any selected role is not installed or has a selected feature that is not
        /// installed; an empty selection gives false.
        /// </summary>
        private bool AnySelectionNotInstalled()
        {
            bool anySelectionNotInstalled =
                SelectedRoles.Where(roleVM => !roleVM.IsInstalled || roleVM.SelectedFeatures.Where(featureVM => !featureVM.IsInstalled).Count() > 0).Count()
                > 0;

            return anySelectionNotInstalled;
        }
        #endregion
        #endregion

        #region Progress
        #region Progress Methods
        /// <summary>
        /// An item counts only once, matched by its underlying Item, so repeated IsActive
        /// notifications do not inflate the count.
        /// </summary>
        private void AddAttemptedItem(InstallableItemViewModel item)
        {
            if (!AttemptedItems.Contains(item, (InstallableItemViewModel vm1, InstallableItemViewModel vm2) => vm1.Item == vm2.Item))
            {
                AttemptedItems.Add(item);
                ++AttemptedCount;
                SetProgressCount(AttemptedCount, AttemptedTotal);
            }
        }

        /// <summary>
        /// Caps the shown count at the total, so 6 attempted of 5 is reported as 5 of 5 when more
        /// items become active than were counted at start.
        /// </summary>
        private void SetProgressCount(int numAttempted, int numTotal)
        {
            if (numAttempted > numTotal)
            {
                numAttempted = numTotal;
            }
            ProgressMessage = VelbeliaResourceManager.GetString("InstallingComponentsInSteps", numAttempted, numTotal);
        }
        #endregion
        #endregion

        #region Finish
        #region Finish Methods
        /// <summary>
        /// Finished is set before InstallSucceeded so that, when the InstallSucceeded change
        /// refreshes the wizard, the commit page already sees Finished and shows Finish.
        /// </summary>
        private void CompleteWithFailure()
        {
            Finished = true;
            InstallSucceeded = false;
        }

        /// <summary>
        /// Same ordering as CompleteWithFailure.
        /// </summary>
        private void CompleteSuccessfully()
        {
            Finished = true;
            InstallSucceeded = true;
        }

        /// <summary>
        /// Sets the same state as CompleteSuccessfully; RebootRequested, already true on this path,
        /// is what tells the two outcomes apart.
        /// </summary>
        private void CompleteWithReboot()
        {
            Finished = true;
            InstallSucceeded = true;
        }
        #endregion
        #endregion

        #region Install Properties
        public ResourceStringModel Strings
        {
            get { return Get<ResourceStringModel>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Plain auto property without change notification; set once in CreateWizard.
        /// </summary>
        public Wizard Wizard { get; set; }

        public bool InstallSucceeded
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsCancelled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool Finished
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool Exited
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool RebootRequested
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Backed by the install model; a change surfaces through InstallModelPropertyChanged,
        /// which re-raises Mode here.
        /// </summary>
        public InstallMode Mode
        {
            get { return _installModel.Mode; }
            set { _installModel.Mode = value; }
        }

        public string CurrentEditionName
        {
            // Falls back to "Unknown" until an edition has been selected.
            get { return _installModel.CurrentEdition != null ? _installModel.CurrentEdition.Id : "Unknown"; }
        }
        #endregion
        #region Selection Properties
        public ObservableCollection<RoleGroupViewModel> RoleGroups
        {
            get { return Get<ObservableCollection<RoleGroupViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<RoleViewModel> SelectedRoles
        {
            get { return Get<ObservableCollection<RoleViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<PrerequisiteViewModel> Prerequisites
        {
            get { return Get<ObservableCollection<PrerequisiteViewModel>>(); }
            set { Set(value); }
        }

        public bool EulaAgreedTo
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        #endregion
        #region Command Properties
        public System.Windows.Input.ICommand RefreshCommand { get; private set; }
        #endregion
        #region PrerequisitesPage Properties
        public string PrerequisiteText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Keeps NoOutstandingPrerequisites as its inverse, written only when Set reports a change.
        /// </summary>
        public bool OutstandingPrerequisites
        {
            get { return Get<bool>(); }
            set
            {
                if (Set(value))
                {
                    NoOutstandingPrerequisites = !value;
                }
            }
        }

        public bool NoOutstandingPrerequisites
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasAutoDeployPrerequisites
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        #endregion
        #region SummaryPage Properties
        public bool HasIntegratedRoles
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool HasUnintegratedRoles
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowUninstallRoleSummary
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ObservableCollection<PrerequisiteViewModel> AutoDeployablePrerequisites
        {
            get { return Get<ObservableCollection<PrerequisiteViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<RoleViewModel> IntegratedRoles
        {
            get { return Get<ObservableCollection<RoleViewModel>>(); }
            set { Set(value); }
        }

        public ObservableCollection<RoleViewModel> UnintegratedRoles
        {
            get { return Get<ObservableCollection<RoleViewModel>>(); }
            set { Set(value); }
        }

        public string SummaryPageInstructionTextDetail
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        #endregion
        #region Install Properties
        public string InstallStatusText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public double InstallStatusValue
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double InstallStatusTotal
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public string ProgressMessage
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ObservableCollection<InstallableItemViewModel> AttemptedItems
        {
            get { return Get<ObservableCollection<InstallableItemViewModel>>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Reset to 0 in BeginInstall and increased by AddAttemptedItem.
        /// </summary>
        public int AttemptedCount
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public int AttemptedTotal
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public bool IsInstalling
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        #endregion
        #region Finish Properties
        public string FinishText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// HasFinishNote follows whether the note is non-empty and is updated only when Set reports
        /// a change.
        /// </summary>
        public string FinishNote
        {
            get { return Get<string>(); }
            set
            {
                if (Set(value))
                {
                    HasFinishNote = !string.IsNullOrEmpty(value);
                }
            }
        }

        public bool HasFinishNote
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        #endregion
    }
}

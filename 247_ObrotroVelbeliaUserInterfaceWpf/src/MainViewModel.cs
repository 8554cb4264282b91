/*
 * Drives an installer wizard from WPF by building the wizard pages, ordering and filtering them
 * against a dialog manifest, and binding each page's buttons and selectability to view-model
 * state. Services and the install model come from the Unity container in the constructor, after
 * which any PropertyChanged raised by this view model rebuilds the commit strings and calls
 * Wizard.Update, which reruns every page's UpdateAction. Selecting the Summary page rebuilds the
 * summary document and selecting the Commit page starts the asynchronous install, whose completion
 * or failure events move CurrentState through the dispatcher. Closing the host window during an
 * install cancels the install model.
 */
namespace Obrotro.Velbelia.UserInterface.Wpf
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;

    using Microsoft.Practices.Unity;

    using Obrotro.Velbelia.Common;
    using Obrotro.Velbelia.UserInterface.Wpf.DataModel;
    using Obrotro.Windows.Controls.PropertyEditors;
    using System;
    using System.Windows.Controls;
    using Expression = Obrotro.Velbelia.Common.Expression;

    public class MainViewModel : ViewModelBase
    {
        #region Data

        readonly Dictionary<int, string> _strings = new Dictionary<int, string>();

        #endregion // Data

        /// <summary>
        /// Order matters here: the flag fields and CurrentState are set before CreateWizard
        /// subscribes UpdateWizard to PropertyChanged, so those first assignments do not call into
        /// a wizard that is not built yet. Wizard.Start runs only after the pages are initialized.
        /// </summary>
        public MainViewModel(IUnityContainer container)
        {
            // Container-provided objects
            DialogProvider = container.Resolve<IDialogInfoProvider>();
            ResourceProvider = container.Resolve<IResourceProvider>();
            PropertyStore = container.Resolve<VelbeliaPropertyStore>();
            HostWindow = container.Resolve<IWindow>();
            // Cancel and Finish only close the window, so this handler is where an install that is
            // still running gets cancelled.
            HostWindow.ReallyClosing += HostWindow_ReallyClosing;

            // Package model
            PackageModel = container.Resolve<InstallModel>();
            // Recomputes the flag from Count on every change, so adding or removing any package
            // flips it between true and false; the flag's change then reaches UpdateWizard, which
            // re-enables or disables the Features page's Next button.
            PackageModel.SelectedPackages.CollectionChanged += delegate { PackagesAreSelected = SelectedPackages.Count > 0; };
            PackageModel.MissingPrerequisites.CollectionChanged += (sender, e) => { PrerequisitesAreMissing = MissingPrerequisites.Count > 0; };

            // Seeds both flags from the collections' current contents, since the handlers above
            // fire only on later changes.
            PackagesAreSelected = this.SelectedPackages.Count > 0;
            PrerequisitesAreMissing = this.MissingPrerequisites.Count > 0;

            // initialize
            CurrentState = CommitState.NotStarted;

            LoadEula();

            CreateWizard();
            this.Wizard.Start();
        }

        void LoadEula()
        {
            EulaDocument = DocumentHelper.LoadDocument(this.PropertyStore.EulaPath);
        }

        /// <summary>
        /// Cancel and Finish callbacks both return true after closing the host window.
        /// </summary>
        void CreateWizard()
        {
            var wizard = new Wizard { IsOrientationPaneVisible = false };
            wizard.CancelFunc = wiz => { Cancel(); return true; };
            wizard.FinishFunc = wiz => { Finish(); return true; };
            this.Wizard = wizard;

            // ToList runs the iterator once, so each page object is created once and the lookups
            // below all search the same instances.
            var pages = CreateWizardPages().ToList();

            var actualPages = new List<PropertyEditorPage>();

            // arrange pages according to the manifest, that might not include all pages
            foreach (var dial in this.DialogProvider.Dialogs.DialogList.Cast<Dialog>())
            {
                // Only pages named in the manifest are kept, in manifest order; a page with no
                // matching dialog is dropped, and a name listed twice adds the same page instance
                // twice.
                var page = pages.FirstOrDefault(p => p.Name == dial.Name);
                if (page == null)
                {
                    // A manifest dialog with no matching page aborts construction of the whole
                    // view model.
                    throw new System.InvalidOperationException("There is no wizard page with Name = " + dial.Name);
                }

                actualPages.Add(page);
            }

            this.Wizard.InitializePages(actualPages);

            // Subscribed last, so from here on every property change refreshes the commit strings
            // and reapplies each page's UpdateAction.
            this.PropertyChanged += (sender, args) => UpdateWizard();
        }

        /// <summary>
        /// Lazy iterator; pages are created only when enumerated. Each UpdateAction recomputes
        /// selectability from the manifest condition, and some also gate the Next button on
        /// view-model flags.
        /// </summary>
        IEnumerable<WizardPage> CreateWizardPages()
        {
            yield return new WizardPage
                {
                    Name = "AlreadyInstalled",
                    InstructionText = VelbeliaResourceManager.GetString("Titles.AlreadyInstalled"),
                    ContentFunc = page => {return CreatePageContent("AlreadyInstalled");},
                    BackButton = { IsVisible = false },
                    NextButton = { IsVisible = false },
                    FinishButton = { IsVisible = true, IsEnabled = true },
                    CancelButton = { IsVisible = false },
                    UpdateAction = page => page.IsSelectable = this.PageIsSelectable(page.Name),
                };

            yield return new WizardPage
                {
                    Name = "EULA",
                    InstructionText = VelbeliaResourceManager.GetString("Titles.EULA"),
                    ContentFunc = page => CreatePageContent("EULA"),
                    BackButton = { IsVisible = false },
                    FinishButton = { IsVisible = false },
                    UpdateAction =
                        page =>
                            {
                                page.IsSelectable = this.PageIsSelectable(page.Name);
                                // Next stays disabled until EulaAccepted is true, so the user
                                // cannot leave the EULA page without accepting it.
                                page.NextButton.IsEnabled = this.EulaAccepted;
                            }
                };

            yield return new WizardPage
                {
                    Name = "Features",
                    InstructionText = VelbeliaResourceManager.GetString("Titles.Features"),
                    ContentFunc = page => CreatePageContent("Features"),
                    FinishButton = { IsVisible = false },
                    UpdateAction =
                        page =>
                            {
                                page.IsSelectable = this.PageIsSelectable(page.Name);
                                page.NextButton.IsEnabled = this.PackagesAreSelected;
                            }
                };

            yield return new WizardPage
                {
                    Name = "Prerequisites",
                    InstructionText = VelbeliaResourceManager.GetString("Titles.Prerequisites"),
                    ContentFunc = page => CreatePageContent("Prerequisites"),
                    FinishButton = { IsVisible = false },
                    UpdateAction =
                        page =>
                            {
                                // Skipped unless its manifest condition passes and at least one
                                // prerequisite is missing; for example, with an empty
                                // MissingPrerequisites the page is not selectable even with no
                                // condition.
                                page.IsSelectable = this.PageIsSelectable(page.Name) && this.PrerequisitesAreMissing;
                            }
                };

            yield return new WizardPage
                {
                    Name = "TestPage1",
                    InstructionText = "Test Page 1",
                    ContentFunc = page => CreatePageContent("TestPage1"),
                    FinishButton = { IsVisible = false },
                    UpdateAction = page => page.IsSelectable = this.PageIsSelectable(page.Name)
                };

            yield return new WizardPage
                {
                    Name = "TestPage2",
                    InstructionText = "Test Page 2",
                    ContentFunc = page => CreatePageContent("TestPage2"),
                    FinishButton = { IsVisible = false },
                    UpdateAction = page => page.IsSelectable = this.PageIsSelectable(page.Name)
                };

            yield return new WizardPage
                {
                    Name = "Summary",
                    InstructionText = VelbeliaResourceManager.GetString("Titles.Summary"),
                    ContentFunc = page => CreatePageContent("Summary"),
                    NextButton = { Text = VelbeliaResourceManager.GetString("Buttons.Install") },
                    FinishButton = { IsVisible = false },
                    SelectedAction = page => GenerateSummaryDocument(),
                    UpdateAction = page => page.IsSelectable = this.PageIsSelectable(page.Name)
                };

            // Separate Last Page
            yield return new WizardPage
            {
                Name = "Commit",
                InstructionText = VelbeliaResourceManager.GetString("Titles.Installing"),
                ContentFunc = page => CreatePageContent("Commit"),
                BackButton = { IsVisible = false },
                NextButton = { IsVisible = false },
                FinishButton = { IsVisible = false },
                SelectedAction = page => Commit(),
                UpdateAction = 
                    page =>
                        {
                            page.IsSelectable = this.PageIsSelectable(page.Name);
                            page.InstructionText = this.CommitPageTitle;
                            page.BackButton.IsVisible = false;
                            page.NextButton.IsVisible = false;
                            
                            // NotStarted shows Cancel disabled, Installing enables Cancel, and
                            // either Success or Failure swaps Cancel for an enabled Finish button.
                            switch (this.CurrentState)
                            {
                                case CommitState.NotStarted:
                                    page.FinishButton.IsVisible = false;
                                    page.CancelButton.IsVisible = true;
                                    page.CancelButton.IsEnabled = false;
                                    break;
                                case CommitState.Installing:
                                    page.FinishButton.IsVisible = false;
                                    page.CancelButton.IsVisible = true;
                                    page.CancelButton.IsEnabled = true;
                                    break;
                                case CommitState.Success:
                                case CommitState.Failure:
                                    page.FinishButton.IsVisible = true;
                                    page.FinishButton.IsEnabled = true;
                                    page.CancelButton.IsVisible = false;
                                    break;
                            }
                        }
            };
        }

        /// <summary>
        /// Wraps the view model in a ContentControl so the named DataTemplate binds directly to its
        /// properties. If ResourceProvider is null the template is null and the page shows no
        /// templated content; Focusable is false so the wrapper itself takes no keyboard focus.
        /// </summary>
        object CreatePageContent(string contentTemplateName)
        {
            return new ContentControl
                {
                    Content = this,
                    ContentTemplate = (DataTemplate)GetResource(contentTemplateName),
                    Focusable = false
                };
        }

        public IResourceProvider ResourceProvider
        {
            get { return Get<IResourceProvider>(); }
            set { Set(value); }
        }

        object GetResource(string resourceKey)
        {
            if (this.ResourceProvider != null)
            {
                return this.ResourceProvider.GetResource(resourceKey);
            }

            return null;
        }

        /// <summary>
        /// A page with no dialog of that name in the manifest is never selectable; a dialog with a
        /// null or empty Condition always is; otherwise the result is whatever
        /// Expression.EvaluateCondition returns for the condition text.
        /// </summary>
        bool PageIsSelectable(string name)
        {
            var dialog = GetDialogByName(name);
            if (dialog == null)
            {
                return false;
            }

            return string.IsNullOrEmpty(dialog.Condition)
                   || Expression.EvaluateCondition(dialog.Condition);
        }

        Dialog GetDialogByName(string name)
        {
            // Casts each manifest entry to Dialog and returns the first whose Name matches, or
            // null when none does.
            return (Dialog)DialogProvider.Dialogs.DialogList.FirstOrDefault(d => ((Dialog)d).Name == name);
        }

        public IDialogInfoProvider DialogProvider
        {
            get { return Get<IDialogInfoProvider>(); }
            set { Set(value); }
        }

        public VelbeliaPropertyStore PropertyStore
        {
            get { return Get<VelbeliaPropertyStore>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Strings are refreshed before Wizard.Update so the Commit page's UpdateAction copies the
        /// current CommitPageTitle rather than the previous one.
        /// </summary>
        void UpdateWizard()
        {
            RefreshStrings();
            if (this.Wizard != null)
            {
                this.Wizard.Update();
            }
        }

        void RefreshStrings()
        {
            var mode = this.PropertyStore.Mode.ToString();
            var state = this.CurrentState.ToString();

            // Keys combine state and mode; for example CurrentState Installing yields
            // "Titles.Commit.Installing.{Mode}" and "Descriptions.Commit.Installing.{Mode}", so
            // each state and mode pair needs its own resource entries.
            this.CommitPageTitle = VelbeliaResourceManager.GetString(string.Format("Titles.Commit.{0}.{1}", state, mode));
            this.CommitPageDescription = VelbeliaResourceManager.GetString(string.Format("Descriptions.Commit.{0}.{1}", state, mode));
        }

        public IWindow HostWindow
        {
            get { return Get<IWindow>(); }
            set { Set(value); }
        }

        public InstallModel PackageModel
        {
            get { return Get<InstallModel>(); }
            set { Set(value); }
        }

        public ProgressModel ProgressCounter
        {
            get { return Get<ProgressModel>(); }
            set { Set(value); }
        }

        public Wizard Wizard
        {
            get { return Get<Wizard>(); }
            set { Set(value); }
        }

        public FlowDocument EulaDocument
        {
            get { return Get<FlowDocument>(); }
            set { Set(value); }
        }

        public FlowDocument SummaryDocument
        {
            get { return Get<FlowDocument>(); }
            set { Set(value); }
        }

        public bool EulaAccepted
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool PrerequisitesAreMissing
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool PackagesAreSelected
        {
            // Passes the explicit key "ComponentsAreSelected" to Get and Set, unlike the
            // neighbouring properties.
            get { return Get<bool>("ComponentsAreSelected"); }
            set { Set<bool>("ComponentsAreSelected", value); }
        }

        // From manifest
        public ObservableCollection<PackageModel> Packages { get { return this.PackageModel.Packages; } }

        // The user's selections with which to apply installs
        public ObservableCollection<PackageModel> SelectedPackages { get { return this.PackageModel.SelectedPackages; } }

        /// <summary>
        /// Exposed for binding only; the summary and the install list are built from
        /// MissingPrerequisites instead.
        /// </summary>
        public ObservableCollection<PrerequisiteModel> SelectedPrerequisites { get { return this.PackageModel.SelectedPrerequisites; } }

        // The prerequisites still required
        public ObservableCollection<PrerequisiteModel> MissingPrerequisites { get { return this.PackageModel.MissingPrerequisites; } }

        public ObservableCollection<IPackage> PrerequisiteData
        {
            get { return Get<ObservableCollection<IPackage>>(); }
            set { Set(value); }
        }

        public bool HasPrerequisiteData
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ObservableCollection<IPackage> PackageData
        {
            get { return Get<ObservableCollection<IPackage>>(); }
            set { Set(value); }
        }

        public bool HasPackageData
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ObservableCollection<IPackage> InstallItems
        {
            get { return Get<ObservableCollection<IPackage>>(); }
            set { Set(value); }
        }

        public string CommitPageDescription
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CommitPageTitle
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public double Progress
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double Total
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public CommitState CurrentState
        {
            get { return Get<CommitState>(); }
            set { Set(value); }
        }

        void Cancel()
        {
            this.HostWindow.Close();
        }

        void Finish()
        {
            this.HostWindow.Close();
        }

        /// <summary>
        /// Cancels only while CurrentState is Installing; closing before the install starts or
        /// after it ends just closes.
        /// </summary>
        void HostWindow_ReallyClosing(object sender, System.EventArgs e)
        {
            if (this.CurrentState == CommitState.Installing)
            {
                this.PackageModel.Cancel();
            }
        }

        /// <summary>
        /// InitializeProgress must run first so ProgressCounter exists when StartTicking is called.
        /// CurrentState becomes Installing only after the install has been started, and that change
        /// triggers the Commit page update that enables Cancel.
        /// </summary>
        void Commit()
        {
            InitializeProgress();
            // Handlers are routed through Dispatch so the state change, and the wizard update it
            // causes, run through the dispatcher rather than on whatever thread raised the install
            // event.
            this.PackageModel.InstallCompleted += (sender, args) => Dispatch(OnCommitSucceeded);
            this.PackageModel.InstallFailed += (sender, args) => Dispatch(OnCommitFailed);
            this.PackageModel.InstallAsync();
            this.ProgressCounter.StartTicking();
            CurrentState = CommitState.Installing;
        }

        void InitializeProgress()
        {
            // Both are deferred LINQ queries, so each collection built below enumerates the source
            // models again.
            IEnumerable<IPackage> packageData = SelectedPackages.Select(model => model.Data);
            IEnumerable<IPackage> prerequisiteData = MissingPrerequisites.Select(model => model.Data);

            // Selected packages come first, then missing prerequisites; for example two selected
            // packages and one missing prerequisite give three InstallItems, and the ProgressModel
            // is built from that combined list.
            InstallItems = new ObservableCollection<IPackage>(packageData.Concat(prerequisiteData).ToList());
            PrerequisiteData = new ObservableCollection<IPackage>(prerequisiteData);
            PackageData = new ObservableCollection<IPackage>(packageData);

            ProgressCounter = new ProgressModel(InstallItems);
            // Copies only the Progress and Total values onto this view model by property name; any
            // other change from the counter is ignored.
            ProgressCounter.PropertyChanged += (sender, args) =>
            {
                var model = (ProgressModel) sender;

                switch (args.PropertyName)
                {
                    case "Progress":
                        Progress = model.Progress;
                        break;
                    case "Total":
                        Total = model.Total;
                        break;
                    default:
                        break;
                }
            };

            // Seeds the bound values directly, because the handler above reacts only to changes
            // raised after subscription.
            Progress = 0;
            Total = ProgressCounter.Total;
        }

        /// <summary>
        /// Reuses the existing document and clears its blocks rather than replacing it. Each
        /// section is added only when its list is non-empty, so with no prerequisites and no
        /// packages the document ends up empty.
        /// </summary>
        void GenerateSummaryDocument()
        {
            if (SummaryDocument == null)
            {
                SummaryDocument = new FlowDocument();
            }
            else
            {
                SummaryDocument.Blocks.Clear();
            }

            // Add prerequisites
            if (MissingPrerequisites.Count > 0)
            {
                var paragraph = new Paragraph();
                paragraph.Inlines.Add(new Bold(new Run(VelbeliaResourceManager.GetString("InstallNow"))));
                paragraph.Inlines.Add(new Run(VelbeliaResourceManager.GetString("Prerequisites")));
                paragraph.Inlines.Add(new LineBreak());
                foreach (PrerequisiteModel velbeliaPrerequisite in MissingPrerequisites)
                {
                    // Each entry is indented by five spaces and followed by a line break, all
                    // inside one paragraph per section.
                    paragraph.Inlines.Add(new Run(new string(' ', 5) + velbeliaPrerequisite.Data.DisplayName));
                    paragraph.Inlines.Add(new LineBreak());
                }
                SummaryDocument.Blocks.Add(paragraph);
            }

            // Add components
            if (SelectedPackages.Count > 0)
            {
                var paragraph = new Paragraph();
                paragraph.Inlines.Add(new Bold(new Run(VelbeliaResourceManager.GetString("InstallNow"))));
                paragraph.Inlines.Add(new Run(VelbeliaResourceManager.GetString("Components")));
                paragraph.Inlines.Add(new LineBreak());
                foreach (PackageModel velbeliaPackage in SelectedPackages)
                {
                    paragraph.Inlines.Add(new Run(new string(' ', 5) + velbeliaPackage.Data.DisplayName));
                    paragraph.Inlines.Add(new LineBreak());
                }
                SummaryDocument.Blocks.Add(paragraph);
            }
        }

        void OnCommitFailed()
        {
            // Setting the state refreshes the failure title and description and shows the Finish
            // button on the Commit page.
            CurrentState = CommitState.Failure;
        }

        void OnCommitSucceeded()
        {
            // Success likewise swaps Cancel for Finish and selects the success strings through
            // RefreshStrings.
            CurrentState = CommitState.Success;
        }

        void Dispatch(Action action)
        {
            // Invoke runs the action through the dispatcher and waits for it before returning to
            // the caller.
            Dispatcher.Invoke(action);
        }
    }
}

/*
 * A WPF view model for an installer. On construction it registers itself in the Unity container,
 * resolves the context and package provider, and fills observable collections with the visible
 * non-prerequisite packages and with the prerequisites. Property-change handlers on each item
 * model keep the selected and missing collections in step, and add a progress item whenever an
 * item reports an attempt. InstallAsync subscribes to the context's error, shutdown and
 * reboot-pending events before it starts the install. On shutdown, the model counts selected
 * packages that are not installed to choose between the completed and failed events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    public class InstallModel : ViewModelBase
    {
        private readonly IVelbeliaContext _context;
        private readonly IPackageProvider _packageProvider;

        public InstallModel(IUnityContainer container)
        {
            // Registers the instance with Unity, so later resolutions of InstallModel from this
            // container return this object.
            container.RegisterInstance(this);

            this.Packages = new ObservableCollection<PackageModel>();
            this.Prerequisites = new ObservableCollection<PrerequisiteModel>();
            this.SelectedPackages = new ObservableCollection<PackageModel>();
            this.SelectedPrerequisites = new ObservableCollection<PrerequisiteModel>();
            this.MissingPrerequisites = new ObservableCollection<PrerequisiteModel>();
            this.AttemptedItems = new ObservableCollection<ProgressItemModel>();

            _context = container.Resolve<IVelbeliaContext>();
            _packageProvider = container.Resolve<IPackageProvider>();

            // Packages are enumerated before prerequisites. Both methods return early once their
            // collection has items, so calling them again does nothing.
            EnumeratePackages();
            EnumeratePrerequisites();
        }

        public void EnumeratePackages()
        {
            // This guard stops a second call from adding duplicate models and duplicate change
            // handlers.
            if (this.Packages.Count > 0)
                return;

            // The always-true predicate fetches every package, and the check below drops
            // prerequisites and hidden packages.
            foreach (var package in _packageProvider.GetPackagesWhere(x => true))
            {
                if (package.IsAPrerequisite(_context) || !package.IsVisible(_context))
                    continue;

                var model = new PackageModel(package);

                // Models that start out selected are added here, because the handler below only
                // reacts to later changes.
                if (model.IsSelected)
                    this.SelectedPackages.Add(model);

                model.PropertyChanged += (sender, e) =>
                {
                    var changedModel = (PackageModel)sender;

                    switch (e.PropertyName)
                    {
                        case "IsSelected":
                            Update(this.SelectedPackages, changedModel, x => x.IsSelected);
                            break;

                        case "HasBeenAttempted":
                            // Each HasBeenAttempted notification adds a new progress item, so
                            // repeated notifications for one package add repeated entries.
                            this.AttemptedItems.Add(new ProgressItemModel(changedModel.Data, this));
                            break;
                    }
                };

                this.Packages.Add(model);
            }

            // Only the first model in list order gets IsFirst set.
            if (this.Packages.Count > 0)
                this.Packages[0].IsFirst = true;
        }

        public void EnumeratePrerequisites()
        {
            if (this.Prerequisites.Count > 0)
                return;

            // The predicate and OfType both filter on IPrerequisite, so the loop only sees items
            // typed as prerequisites.
            foreach (var prerequisite in _packageProvider.GetPackagesWhere(p => p is IPrerequisite).OfType<IPrerequisite>())
            {
                PrerequisiteModel model = new PrerequisiteModel(prerequisite);

                model.PropertyChanged += (sender, e) =>
                {
                    var changedModel = (PrerequisiteModel)sender;

                    switch (e.PropertyName)
                    {
                        case "IsMissing":
                        case "IsSelected":
                            UpdatePrerequisiteCollections(changedModel);
                            break;

                        case "HasBeenAttempted":
                            this.AttemptedItems.Add(new ProgressItemModel(changedModel.Data, this));
                            break;
                    }
                };

                this.Prerequisites.Add(model);
                // Run once after adding, so the prerequisite's starting IsMissing and IsSelected
                // values are reflected before any change event fires.
                UpdatePrerequisiteCollections(model);
            }

            if (this.Prerequisites.Count > 0)
                this.Prerequisites[0].IsFirst = true;
        }

        private void UpdatePrerequisiteCollections(PrerequisiteModel prerequisite)
        {
            Update(this.MissingPrerequisites, prerequisite, x => x.IsMissing);
            Update(this.SelectedPrerequisites, prerequisite, x => x.IsSelected);
        }

        /// <summary>
        /// Adds the item when the predicate holds and the item is absent, and removes it when the
        /// predicate fails. For example, two true notifications leave one entry, and a false one on
        /// an absent item leaves the list unchanged.
        /// </summary>
        private static void Update<T>(IList<T> list, T item, Func<T, bool> predicate)
        {
            bool done = predicate(item);

            if (done && !list.Contains(item))
            {
                list.Add(item);
            }
            else if (!done)
            {
                list.Remove(item);
            }
        }

        /// <summary>
        /// Starts installing asynchronously
        /// </summary>
        public void InstallAsync()
        {
            // Handlers are attached on every call, so calling InstallAsync twice raises
            // InstallCompleted or InstallFailed twice per context event.
            _context.OnError += (sender, args) =>
                                {
                                    this.OnInstallFailed();
                                };

            // Shutdown alone does not mean success; CheckResults decides from the package states.
            _context.OnShutdown += (sender, args) =>
                                   {
                                       CheckResults();
                                   };

            // A pending reboot counts as completion without checking the package states.
            _context.OnRebootPending += (sender, args) =>
                                        {
                                            this.OnInstallCompleted();
                                        };

            this.Installing = true;
            _context.BeginInstall();
        }

        public void Cancel()
        {
            _context.Cancel();
            this.Installing = false;
        }

        public event EventHandler InstallCompleted;
        public event EventHandler InstallFailed;

        public CommitMode Mode
        {
            get { return Get<CommitMode>("Mode"); }
            set { Set("Mode", value); }
        }

        public ObservableCollection<PackageModel> Packages { get; set; }
        public ObservableCollection<PackageModel> SelectedPackages { get; set; }

        public ObservableCollection<PrerequisiteModel> Prerequisites { get; set; }
        public ObservableCollection<PrerequisiteModel> MissingPrerequisites { get; set; }
        public ObservableCollection<PrerequisiteModel> SelectedPrerequisites { get; set; }

        public ObservableCollection<ProgressItemModel> AttemptedItems { get; set; }
        public bool Installing { get; set; }

        private void CheckResults()
        {
            // For example, if three packages are selected and one is not Installed, failed is 1
            // and InstallFailed is raised. With no selected packages, failed is 0 and the install
            // counts as completed.
            int failed = this.SelectedPackages.Where(package => package.Data.InstallState != PackageState.Installed).Count();

            if (failed == 0)
            {
                OnInstallCompleted();
            }
            else
            {
                OnInstallFailed();
            }
        }

        private void OnInstallCompleted()
        {
            this.Installing = false;

            // The null check skips raising the event when nothing is subscribed.
            if (this.InstallCompleted != null)
                this.InstallCompleted(this, EventArgs.Empty);
        }

        private void OnInstallFailed()
        {
            this.Installing = false;

            if (this.InstallFailed != null)
                this.InstallFailed(this, EventArgs.Empty);
        }
    }

    static class PackageExtensions
    {
        private const string VelbeliaNamespaceUrl = "http://www.obrotro.com/velbelia/velbelia-1.0";
        private const string VelbeliaNamespacePrefix = "x";
        private const string PackagePrerequisiteQuery = "//x:Prerequisite/x:Package[@Id='{0}']";
        /// <summary>
        /// The format string takes the package Id; for example, Id "A" gives the key
        /// "Packages.A.IsVisible".
        /// </summary>
        private const string IsVisibleKey = "Packages.{0}.IsVisible";

        public static bool IsAPrerequisite(this IPackage package, IVelbeliaContext context)
        {
            if (package is IPrerequisite)
                return true;

            // The package Id is placed between the quotes, so the query matches a Package element
            // with that Id nested in any Prerequisite element.
            var expression = string.Format(PackagePrerequisiteQuery, package.Id);
            var doc = context.Engine.Configuration;
            var namespaceManager = new XmlNamespaceManager(doc.NameTable);
            // Binds the x prefix used in the query to the namespace; without this binding, XPath
            // evaluation fails on the undefined prefix.
            namespaceManager.AddNamespace(VelbeliaNamespacePrefix, VelbeliaNamespaceUrl);

            return doc.SelectSingleNode(expression, namespaceManager) != null;
        }

        public static bool IsVisible(this IPackage package, IVelbeliaContext context)
        {
            var key = string.Format(IsVisibleKey, package.Id);
            var expression = string.Empty;

            // A package with no stored key is visible; otherwise, the stored condition string
            // decides.
            return !context.Engine.PropertyStore.TryGetValue(key, out expression) || Expression.EvaluateCondition(expression);
        }
    }
}

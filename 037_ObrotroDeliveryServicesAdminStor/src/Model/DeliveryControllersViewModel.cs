/*
 * Holds an editable list of delivery controllers, used by the create-store wizard page and the
 * manage dialog. Changes to the observable collection are re-raised as a DeliveryControllers
 * property change, which lets owners re-validate on add and remove. Add, edit, remove and view
 * commands are created lazily, and each receives this instance. The selected controller is tracked
 * with change notification. A separate command opens a PowerShell console in the product's Scripts
 * folder.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    using Commands;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Presentation.Controls;
    using Properties;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;
    using Utils;
    using Utils.Logging;
    using Utils.Registry;
    using Wing.Common.Dialogs;

    public class DeliveryControllersViewModel : ControlViewModelBase
    {
        private readonly ObservableCollection<FarmViewModel> deliveryControllers;
        private FarmViewModel selectedDeliveryController;
        private AddDeliveryControllerCommand addDeliveryControllerCommand;
        private EditDeliveryControllerCommand editDeliveryControllerCommand;
        private RemoveDeliveryControllerCommand removeDeliveryControllerCommand;
        private ViewDeliveryControllerCommand viewDeliveryControllerCommand;

        public DeliveryControllersViewModel()
        {
            this.deliveryControllers = new ObservableCollection<FarmViewModel>();
            // Without this hook, adds and removes would never reach PropertyChanged listeners,
            // because the collection reference itself never changes.
            this.deliveryControllers.CollectionChanged += this.OnDeliveryControllersCollectionChanged;
            this.StartPowerShellCommand = new DelegateCommand<object>(_ => StartPowerShellSession());
        }

        private void OnDeliveryControllersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("DeliveryControllers");
        }

        public ObservableCollection<FarmViewModel> DeliveryControllers
        {
            get { return this.deliveryControllers; }
        }

        public FarmViewModel SelectedDeliveryController
        {
            get
            {
                return this.selectedDeliveryController;
            }

            set
            {
                if (this.selectedDeliveryController != value)
                {
                    this.selectedDeliveryController = value;
                    this.OnPropertyChanged("SelectedDeliveryController");
                }
            }
        }

        public AddDeliveryControllerCommand AddDeliveryControllerCommand
        {
            // Created on first read and reused afterwards; the same pattern applies to the other
            // three commands.
            get { return this.addDeliveryControllerCommand ?? (this.addDeliveryControllerCommand = new AddDeliveryControllerCommand(this)); }
        }

        public EditDeliveryControllerCommand EditDeliveryControllerCommand
        {
            get { return this.editDeliveryControllerCommand ?? (this.editDeliveryControllerCommand = new EditDeliveryControllerCommand(this)); }
        }

        public RemoveDeliveryControllerCommand RemoveDeliveryControllerCommand
        {
            get { return this.removeDeliveryControllerCommand ?? (this.removeDeliveryControllerCommand = new RemoveDeliveryControllerCommand(this)); }
        }

        public ViewDeliveryControllerCommand ViewDeliveryControllerCommand
        {
            get { return this.viewDeliveryControllerCommand ?? (this.viewDeliveryControllerCommand = new ViewDeliveryControllerCommand(this)); }
        }

        /// <summary>
        /// Plain auto-property with no change notification. The dialog view model writes it through
        /// its own IsReadOnly setter.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public ICommand StartPowerShellCommand { get; private set; }

        /// <summary>
        /// Suggests the first default name not already used by a controller. It starts at Count + 1
        /// and counts up. Index 1 fills the format with an empty argument and trims it, so an empty
        /// list gets the unnumbered name. Example: with 2 controllers, the first try fills the
        /// format with 3; if a controller already has that name it tries 4, and so on. The loop
        /// ends because each miss raises the index and only a finite set of names exists.
        /// </summary>
        internal string SuggestDeliveryControllerName()
        {
            int index = this.DeliveryControllers.Count + 1;
            string suggestedName = string.Empty;

            while (string.IsNullOrEmpty(suggestedName))
            {
                string nextName = index == 1
                    ? string.Format(Resources.DeliveryController_DefaultName, string.Empty).Trim()
                    : string.Format(Resources.DeliveryController_DefaultName, index).Trim();

                if (this.deliveryControllers.Any(dc => dc.Name == nextName))
                {
                    index++;
                }
                else
                {
                    suggestedName = nextName;
                }
            }

            return suggestedName;
        }

        private static void StartPowerShellSession()
        {
            Logger.TraceInfo("DeliveryControllersViewModel.StartPowerShellSession");

            // The install directory is the InstallDir value read from this key under HKLM. Its
            // Scripts subfolder becomes the working directory.
            string path = @"Software\Obrotro\DeliveryServices";
            IRegistryHelper registryHelper = IoC.Resolve<IRegistryHelper>();
            string deliveryServicesInstallDir = registryHelper.GetStringFromLocalMachine(path, "InstallDir");
            string scriptsDirectory = deliveryServicesInstallDir + @"\Scripts";
            // -noexit keeps the console open after ImportModules.ps1 runs. The relative .\ path
            // resolves only because WorkingDirectory is the Scripts folder.
            Process.Start(new ProcessStartInfo("PowerShell.exe")
            {
                WorkingDirectory = scriptsDirectory,
                Arguments = "-noexit .\\ImportModules.ps1"
            });
        }
    }
}

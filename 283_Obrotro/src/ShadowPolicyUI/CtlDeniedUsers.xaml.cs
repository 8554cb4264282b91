/*
 * Control for editing a deny list. The object passed in becomes the DataContext and must be a
 * ShadowDenyList, since both commands cast it to that type. The add command runs a multi-select
 * identity picker and hands each chosen identity's Name to AddUser, and the delete command passes
 * its parameter's text to RemoveUser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Obrotro.Win32;
using Obrotro.Win32.ObjectPicker;


namespace Obrotro.ShadowPolicyUI
{
    /// <summary>
    /// Interaction logic for CtlDenyUsers.xaml
    /// </summary>
    public partial class CtlDenyUsers : UserControl
    {
        private readonly RelayCommand _addCommand;
        private readonly RelayCommand _delCommand;

        public CtlDenyUsers(object dataObject)
        {
            InitializeComponent();

            DataContext = dataObject;

            _addCommand = new RelayCommand(ExecuteAddCommand);
            // CanExecuteDelCommand keeps Delete disabled while the parameter is null, so it stays
            // off until an item is passed to it.
            _delCommand = new RelayCommand(ExecuteDelCommand, CanExecuteDelCommand);
        }

        public System.Windows.Input.ICommand AddCommand
        {
            get { return _addCommand; }
        }

        public System.Windows.Input.ICommand DelCommand
        {
            get { return _delCommand; }
        }

        private void ExecuteAddCommand(object parameter)
        {
            var adu = new DsIdentityPicker {MultiSelect = true};
            // A cancelled picker leaves the list unchanged.
            if (adu.ShowDialog(Window.GetWindow(this)))
            {
                foreach (var userIdentity in adu.Identities)
                {
                    var domainName = ConvUtils.GetAccountAuthority(userIdentity);
                    var accountType = ConvUtils.GetAccountTypeFlag(userIdentity);
                    // The composed string goes only to trace output, and the list stores just the
                    // identity's Name.
                    var result = "0X" + accountType + "/" + domainName + "/" + userIdentity.Name.Split('\\')[0] + "/" + userIdentity.Id;
                    Trace.WriteLine(result);

                    ((ICAPolicies.ShadowDenyList)DataContext).AddUser(userIdentity.Name);
                }
            }
        }

        private void ExecuteDelCommand(object parameter)
        {
            ((ICAPolicies.ShadowDenyList) DataContext).RemoveUser(parameter.ToString());
        }

        private static bool CanExecuteDelCommand(object parameter)
        {
            return (parameter != null);
        }
    }
}

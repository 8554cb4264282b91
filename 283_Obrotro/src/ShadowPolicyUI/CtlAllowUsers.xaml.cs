/*
 * Control for editing an allow list. The object passed in becomes the DataContext and must be a
 * ShadowAllowList, because the add and delete commands cast it to that type. Add opens a
 * multi-select identity picker and adds each chosen account by name, and Delete removes the name
 * given as the command parameter.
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
    /// Interaction logic for CtlAllowUsers.xaml
    /// </summary>
    public partial class CtlAllowUsers : UserControl
    {
        private readonly RelayCommand _addCommand;
        private readonly RelayCommand _delCommand;
        
        public CtlAllowUsers(object settingsObject)
        {
            InitializeComponent();

            DataContext = settingsObject;

            _addCommand = new RelayCommand(ExecuteAddCommand);
            // Delete is only enabled when a parameter is given, because ExecuteDelCommand calls
            // ToString on it.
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
            var adu = new DsIdentityPicker { MultiSelect = true };
            // Nothing is added if the picker is cancelled.
            if (adu.ShowDialog(Window.GetWindow(this)))
            {
                foreach (var userIdentity in adu.Identities)
                {
                    var domainName = ConvUtils.GetAccountAuthority(userIdentity);
                    var accountType = ConvUtils.GetAccountTypeFlag(userIdentity);
                    // This string is only written to the trace output, and AddUser receives the
                    // identity's Name alone.
                    var result = "0X" + accountType + "/" + domainName + "/" + userIdentity.Name.Split('\\')[0] + "/" + userIdentity.Id;
                    Trace.WriteLine(result);

                    ((ICAPolicies.ShadowAllowList)DataContext).AddUser(userIdentity.Name);
                }
            }
        }

        private void ExecuteDelCommand(object parameter)
        {
            ((ICAPolicies.ShadowAllowList)DataContext).RemoveUser(parameter.ToString());
        }

        private bool CanExecuteDelCommand(object parameter)
        {
            return (parameter != null);
        }
    }
}

using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.ShadowPolicyUI
{
    /// <summary>
    /// Interaction logic for AddUser.xaml
    /// </summary>
    public partial class AddUser : UserControl
    {
        private string _userName = "";
        private string _domain = "";
        public AddUser()
        {
            InitializeComponent();
        }

        #region Properties

        public string UserName
        {
            get { return _userName; }
        }

        #endregion // Properties

        #region Events Handlers

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // An empty box does nothing and keeps the window open.
            if (txtUserName.Text.Length > 0)
            {
                if (ConvUtils.IsValidUser(txtUserName.Text) == false)
                {
                    MessageBox.Show(Properties.Resources.UserDoesNotExist,
                            Properties.Resources.AddUser, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                _userName = txtUserName.Text;
                // A name with a backslash is kept as typed, and its domain is the text before the
                // first backslash.
                if (_userName.Contains('\\'))
                {
                    _domain = _userName.Split('\\')[0];
                }
                else if (_userName.Contains('@'))
                {
                    // Example: "bob@corp" gives domain "corp" and user name "corp\bob".
                    _domain = _userName.Split('@')[1];
                    _userName = _domain + "\\" + _userName.Split('@')[0];
                }
                else
                {
                    // A bare name such as "bob" is prefixed with the local host name, giving
                    // host\bob.
                    _domain = System.Net.Dns.GetHostName();
                    _userName = _domain + "\\" + _userName;
                }

                ((Window)this.Parent).Close();
            }
        }
        #endregion // Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _userName = "";
            ((Window)this.Parent).Close();
        }
    }
}

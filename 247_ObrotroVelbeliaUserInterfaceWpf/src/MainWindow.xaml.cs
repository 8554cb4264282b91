/*
 * Builds the main installer window and guards how it closes. The window registers itself with the
 * Unity container as the IResourceProvider and IWindow, then resolves MainViewModel and uses it as
 * its data context. While the view model's CurrentState is NotStarted or Installing, a close first
 * asks the user to confirm. ReallyClosing is raised only when the close goes ahead.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Obrotro.Velbelia.Common;
using Microsoft.Practices.Unity;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IResourceProvider, IWindow
    {
        public event EventHandler ReallyClosing;

        public MainWindow(IUnityContainer container)
        {
            InitializeComponent();
            Title = VelbeliaResourceManager.GetString("AppTitle");
            // Registration comes before Resolve, so any IResourceProvider or IWindow dependency
            // Unity supplies while building MainViewModel is this window.
            container.RegisterInstance(typeof(IResourceProvider), this);
            container.RegisterInstance(typeof(IWindow), this);
            ViewModel = (MainViewModel) container.Resolve(typeof(MainViewModel));
            DataContext = ViewModel;

            // Runs for every close, including one requested through IWindow.Close. In Success or
            // Failure the window closes without a prompt. Answering No cancels the close and skips
            // ReallyClosing.
            Closing += delegate(object sender, CancelEventArgs e)
                           {
                               bool closeNeedsConfirmation = (ViewModel.CurrentState == CommitState.NotStarted
                                                        || ViewModel.CurrentState == CommitState.Installing);
                               if (closeNeedsConfirmation && !UserConfirmsCancel())
                               {
                                   e.Cancel = true;
                                   return;
                               }

                               if (ReallyClosing != null)
                               {
                                   ReallyClosing(this, EventArgs.Empty);
                               }
                           };
        }

        public MainViewModel ViewModel { get; set; }

        /// <summary>
        /// Looks only in this window's Resources dictionary and returns null for an absent key.
        /// </summary>
        public object GetResource(string key)
        {
            if (Resources.Contains(key))
            {
                return Resources[key];
            }
            return null;
        }

        private bool UserConfirmsCancel()
        {
            // True only when the user clicks Yes in the warning box.
            return MessageBox.Show(VelbeliaResourceManager.GetString("AreYouSureYouWantToCancel"),
                        VelbeliaResourceManager.GetString("AppTitle"),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Exclamation) == MessageBoxResult.Yes;
        }

        #region IWindow implementation
        /// <summary>
        /// Explicit implementation that goes through Window.Close, so the Closing handler and its
        /// confirmation still apply.
        /// </summary>
        void IWindow.Close()
        {
            Close();
        }
        #endregion
    }
}

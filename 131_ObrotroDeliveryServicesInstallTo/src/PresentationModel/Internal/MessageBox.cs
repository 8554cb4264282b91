/*
 * Shows WPF message boxes on the application's UI thread. Invoke takes its settings from a
 * MessageBoxData object. The Show overloads fill any argument left out with an empty caption, an
 * OK button and no icon, default result or options. Calls from other threads are forwarded through
 * the dispatcher.
 */
using System;
using System.Windows;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Internal
{
    internal sealed class MessageBox : IMessageBox
    {
        public MessageBox()
        {
            // These defaults let Invoke run before a caller assigns Data: an empty title and text,
            // an OK button and no icon.
            Data = new MessageBoxData
            {
                Title = string.Empty,
                Context = string.Empty,
                Button = MessageBoxButton.OK,
                Icon = MessageBoxImage.None,
                DefaultResult = MessageBoxResult.None,
                Options = MessageBoxOptions.None
            };
        }

        [Dependency]
        public IUnityContainer Container { get; set; }

        public MessageBoxData Data { get; set; }

        public bool? Invoke()
        {
            // Context may be any object: when it is not a string, or is an empty one, its
            // ToString() text is shown, so a Context of 42 displays "42".
            var text = Data.Context as string;

            if (string.IsNullOrEmpty(text))
            {
                text = Data.Context.ToString();
            }

            // Keeps the chosen button in Data.Results for the caller, then returns true for any
            // result other than None, including No and Cancel.
            Data.Results = ShowCore(text, Data.Title, Data.Button, Data.Icon, Data.DefaultResult, Data.Options);

            return Data.Results != MessageBoxResult.None;
        }

        public MessageBoxResult Show(string messageBoxText)
        {
            return ShowCore(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult Show(string messageBoxText, string caption)
        {
            return ShowCore(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return ShowCore(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowCore(messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return ShowCore(messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);
        }

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return ShowCore(messageBoxText, caption, button, icon, defaultResult, options);
        }

        private static MessageBoxResult ShowCore(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // Application.Current must exist. On the UI thread the box is shown directly;
            // elsewhere Dispatcher.Invoke runs this method again on the UI thread and blocks the
            // caller until the box closes and its result comes back.
            var dispatcher = Application.Current.Dispatcher;

            if (dispatcher.CheckAccess())
            {
                return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, options);
            }

            return dispatcher.Invoke(new Func<MessageBoxResult>(() => ShowCore(messageBoxText, caption, button, icon, defaultResult, options)));
        }
    }
}

/*
 * Holds the text, caption, buttons, icon, default result and options that MessageBox.Invoke shows,
 * plus Results, which only this assembly can set once the box closes.
 */
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public sealed class MessageBoxData
    {
        public string Title { get; set; }

        public object Context { get; set; }

        public MessageBoxButton Button { get; set; }

        public MessageBoxResult DefaultResult { get; set; }

        public MessageBoxImage Icon { get; set; }

        public MessageBoxOptions Options { get; set; }

        public MessageBoxResult Results { get; internal set; }
    }
}

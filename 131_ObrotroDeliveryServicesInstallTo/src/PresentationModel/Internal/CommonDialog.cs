/*
 * Base adapter that puts a Microsoft.Win32 common dialog behind the program's dialog interfaces,
 * forwarding Invoke, Reset and Tag straight to the wrapped instance passed in by subclasses.
 */
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel;
using Microsoft.Practices.Unity;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Internal
{
    internal abstract class CommonDialog<T> : ICommonDialog, ISyncInvoker, IHaveContainer where T : Microsoft.Win32.CommonDialog
    {
        protected CommonDialog(T dialog)
        {
            Dialog = dialog;
        }

        public bool? Invoke()
        {
            // Returns ShowDialog's nullable result as is: true or false for the button the user
            // chose.
            return Dialog.ShowDialog();
        }

        public void Reset()
        {
            Dialog.Reset();
        }

        public object Tag
        {
            get { return Dialog.Tag; }
            set { Dialog.Tag = value; }
        }

        [Dependency]
        public IUnityContainer Container { get; set; }

        protected T Dialog { get; private set; }
    }
}

/*
 * Dialog view contract with a settable nullable DialogResult and a read-only Title.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.View
{
    public interface IViewDialog
    {
        Nullable<Boolean> DialogResult { get; set; }
        String Title { get; }
    }
}

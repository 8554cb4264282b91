/*
 * Internal contract giving a view model Type and its ViewModelUnityName string.
 */
using System;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.View
{
    internal interface IViewModelTypeInfo
    {
        Type ViewModelType { get; }
        String ViewModelUnityName { get; }
    }
}

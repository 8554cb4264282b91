/*
 * Invoke returns a nullable Boolean, so the result can be true, false or none.
 */
using System;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public interface ISyncInvoker
    {
        Nullable<System.Boolean> Invoke();
    }
}

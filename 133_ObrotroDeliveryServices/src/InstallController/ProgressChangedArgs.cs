using System;
using Microsoft.Deployment.WindowsInstaller;

namespace Obrotro.DeliveryServices.InstallController
{
    /// <summary>
    /// Delegate declaration for ProgressChangedEventHandler
    /// </summary>
    /// <param name="sender"> The object firing the event</param>
    /// <param name="e">Event data </param>

    public delegate void ProgressChangedEventHandler(object sender, ProgressArgs e);

}

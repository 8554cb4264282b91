using System;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// Raises Tick at intervals, so a collection can purge its expired entries.
    /// </summary>
    public interface IExpirationTimer : IDisposable
    {
        event EventHandler Tick;
    }
}

using System;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// An entry of a <see cref="SecureEntryCollection{TKey,TValue}"/> that expires and can be deleted.
    /// </summary>
    public interface ISecureEntry : IDisposable
    {
        SecureEntryIndex Index { get; }

        DateTime Expires { get; }

        bool Expired { get; }

        bool Deleted { get; }

        void Delete();
    }
}

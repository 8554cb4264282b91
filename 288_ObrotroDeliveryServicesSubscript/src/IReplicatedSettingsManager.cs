namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// Defines the IReplicatedSettingsManager interface.
    /// </summary>
    public interface IReplicatedSettingsManager : IDisposable
    {
        /// <summary>
        /// Checks whether the key is exist in replicated setting repository, if not exists adds the new key to the repository, else modifies the value of the existing key.
        /// </summary>
        /// <param name="key">Key to synchronise.</param>
        /// <param name="setting">Key details with the information about serializer and data. </param>
        [OperationContract]
        void AddSettingData(string key, SettingInfo setting);

        /// <summary>
        /// Checks whether the key is exist in replicated setting repository, if not exists throws exception, else modifies the value of the existing key.
        /// </summary>
        /// <param name="key">Key to synchronise.</param>
        /// <param name="setting">Key details with the information about serializer and data. </param>
        [OperationContract]
        void UpdateSettingData(string key, SettingInfo setting);

        /// <summary>
        /// Checks whether the key is exist in replicated setting repository, if exists returns the setting information else throws exception.
        /// </summary>
        /// <param name="key">Key to synchronise.</param>
        /// <returns>SettingInfo with the information about serializer and data.</returns>
        [OperationContract]
        SettingInfo GetSettingData(string key);

        /// <summary>
        /// Gets all the key details in replicated setting repository, if not found returns null.
        /// </summary>
        /// <returns>List of all SettingsInfo objects in the replicated setting repository. </returns>
        [OperationContract]
        List<SettingInfo> GetAllSettingData();
    }
}

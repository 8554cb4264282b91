/*
 * Converts stored setting entries to and from their payload-only contract form, and applies new
 * payload data to a stored entry in place.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

    public static class SettingEntryExtensions
    {
        public static SettingEntry Update(this SettingEntry entry, SettingInfo updateData)
        {
            entry.PayloadData = updateData.PayloadData;
            entry.PayloadSerializer = updateData.PayloadSerializer;
            // Incremented on every update, even when the new payload matches the old one.
            entry.Sequence++;
            return entry;
        }

        public static SettingInfo FromDbSetting(this SettingEntry dbSetting)
        {
            return new SettingInfo { PayloadData = dbSetting.PayloadData, PayloadSerializer = dbSetting.PayloadSerializer };
        }

        public static SettingEntry CreateDbSetting(this SettingInfo setting)
        {
            // Only the two payload fields are copied, so Sequence keeps its initial value.
            return new SettingEntry { PayloadData = setting.PayloadData, PayloadSerializer = setting.PayloadSerializer };
        }
    }
}

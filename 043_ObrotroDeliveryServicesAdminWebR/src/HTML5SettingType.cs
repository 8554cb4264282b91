/*
 * Describes one HTML5 deployment choice as an enum value with display texts. Two instances are
 * equal when their Type and Caption match, and InfoText is ignored. GetHashCode uses the same two
 * fields, so it stays consistent with Equals.
 */
using System;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

public class HTML5SettingType
{
    public HTML5Settings Type { get; set; }
    public string Caption { get; set; }
    public string InfoText { get; set; }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        // The exact type must match, so an instance of a subclass is never equal to a base
        // instance.
        if (obj.GetType() != typeof(HTML5SettingType))
        {
            return false;
        }
        return Equals((HTML5SettingType)obj);
    }

    public bool Equals(HTML5SettingType other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        return object.Equals(other.Type, Type) && object.Equals(other.Caption, Caption);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // A null Caption adds 0. Since both fields can be set, an instance used as a hash key
            // must not change after it is added.
            return (Type.GetHashCode() * 397) ^ (Caption != null ? Caption.GetHashCode() : 0);
        }
    }
}

using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Reads and writes the members of an enum by name.
    /// </summary>
    /// <typeparam name="TEnum">The enum type.</typeparam>
    public static class EnumParser<TEnum> where TEnum : struct
    {
        /// <summary>
        /// Parses a member name, ignoring case; text that names no member gives the default.
        /// </summary>
        public static TEnum Parse(string text, TEnum defaultValue)
        {
            TEnum value;
            if (text != null && Enum.TryParse(text.Trim(), true, out value) && Enum.IsDefined(typeof(TEnum), value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// The member's name.
        /// </summary>
        public static string Format(TEnum value)
        {
            return Enum.GetName(typeof(TEnum), value) ?? value.ToString();
        }
    }
}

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
            return TryParse(text, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Parses a member name, ignoring case; text that names no member throws.
        /// </summary>
        public static TEnum Parse(string text)
        {
            TEnum value;
            if (!TryParse(text, out value))
            {
                throw new ArgumentException(string.Format("'{0}' is not a member of {1}", text, typeof(TEnum).Name), "text");
            }
            return value;
        }

        /// <summary>
        /// Parses a member name, ignoring case; false when the text names no member.
        /// </summary>
        public static bool TryParse(string text, out TEnum value)
        {
            if (text != null && Enum.TryParse(text.Trim(), true, out value) && Enum.IsDefined(typeof(TEnum), value))
            {
                return true;
            }
            value = default(TEnum);
            return false;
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

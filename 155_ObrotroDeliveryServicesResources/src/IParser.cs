namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    /// <summary>
    /// Interface for parsing and formatting
    /// </summary>
    /// <typeparam name="T">to and from thing to convert</typeparam>
    public interface IParser<T>
    {
        /// <summary>
        /// Parse to be T from a string
        /// </summary>
        /// <param name="textValue">the string value to parse</param>
        /// <returns>the parsed representation of the string</returns>
        T Parse(string textValue);

        /// <summary>
        /// Format the given value as a string
        /// </summary>
        /// <param name="value">the value to be formatted</param>
        /// <returns>the value as a string</returns>
        string Format(T value);
    }
}

/*
 * Enumerates two kinds of property value, Base and Editable.
 */
namespace Obrotro.Console.Common.StateManagement
{
    public enum PropertyValueType
    {
        Base,
        Editable
    }
}

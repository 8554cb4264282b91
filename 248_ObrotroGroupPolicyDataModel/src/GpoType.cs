using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// Values are shifted left by four, so the low four bits are clear. Unknown (zero) is the type of
    /// a location whose descriptor names none.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum GpoType
    {
        Unknown = 0,
        DomainGpo = 0x01 << 4,
        File = 0x02 << 4,
        LocalGpo = 0x03 << 4,
        Stream = 0x06 << 4,
        Wmi = 0x05 << 4
    }
}

/*
 * Bit flags for creating an RSOP session, stored as uint; each member is a single distinct high
 * bit, so values combine with bitwise OR.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags")]
    [SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags")]
    [System.Flags]
    public enum RsopCreateSessionFlags : uint
    {
        /// <summary>
        /// 0x80000000 does not fit a signed int, so this member needs the uint base.
        /// </summary>
        NoGpoFilter = 0x80000000,
        NoCseInvoke = 0x40000000,
        AssumeSlowLink = 0x20000000,
        LoopbackMerge = 0x10000000,
        LoopbackReplace = 0x8000000,
        AssumeUserWqlFilterTrue = 0x4000000,
        AssumeComputerWqlFilterTrue = 0x2000000
    }
}

using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// This interface is exported to COM clients so that they can translate RSOP reports using
    /// .NET.
    /// </summary>
    [ComVisible(true)]
    [Guid("6F62AAD9-0B80-4d1b-BC7B-6494BAEE1FE5")]
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CGP")]
    public interface ICGPReportTranslator
    {
        /// <summary>
        /// Takes a report string and returns its translated form.
        /// </summary>
        string TranslateGpoReport(string report);

        string TranslateRsopReport(string report);
    }
}

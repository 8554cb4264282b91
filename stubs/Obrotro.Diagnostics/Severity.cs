// Stand-in for the tracing library's severity scale (Obrotro.Diagnostics): lower is more severe.
// The numbers match the callers' own Severity and Accessibility enums, which are cast to it.
namespace Obrotro.Diagnostics
{
    public enum Severity
    {
        Critical = 0,
        Urgent = 1,
        Significant = 2,
        Important = 3,
        ImportantDetailed = 4,
        Informational = 5,
        InformationalDetailed = 6,
        Notable = 7,
        NotableDetailed = 8,
        Insignificant = 9
    }
}

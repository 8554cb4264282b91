// Stand-in for the Enterprise Library logging block: a filter that can keep an entry from being written.
namespace Microsoft.Practices.EnterpriseLibrary.Logging.Filters
{
    public interface ILogFilter
    {
        bool Filter(LogEntry log);
    }
}

// Replacement for the Composite Application Library: the base of the events that the aggregator hands out.
namespace Microsoft.Practices.Composite.Events
{
    public abstract class EventBase
    {
    }
}

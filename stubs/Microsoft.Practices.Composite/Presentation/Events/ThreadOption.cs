// Replacement for the Composite Application Library: the thread a subscriber is called on. Only
// the publishing thread is used by the console.
namespace Microsoft.Practices.Composite.Presentation.Events
{
    public enum ThreadOption
    {
        PublisherThread
    }
}

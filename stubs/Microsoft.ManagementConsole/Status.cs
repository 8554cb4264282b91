// Stand-in for the management console host: the status objects handed to a snap-in's callbacks.
namespace Microsoft.ManagementConsole
{
    public class AsyncStatus
    {
    }

    public class SyncStatus
    {
    }
}

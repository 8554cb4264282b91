/*
 * Declares a single Cancel method for objects that support cancellation.
 */
namespace Obrotro.Console.Common
{
    public interface ICancellable
    {
        void Cancel();
    }
}

/*
 * Declares a Cancel method, separate from the same-named interface in Obrotro.Console.Common.
 */
namespace Obrotro.Console.Common.ServiceOperation
{
    public interface ICancellable
    {
        void Cancel();
    }
}

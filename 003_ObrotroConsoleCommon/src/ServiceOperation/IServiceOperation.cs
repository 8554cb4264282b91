/*
 * Combines cancellation with access to an operation's progress information.
 */
namespace Obrotro.Console.Common.ServiceOperation
{
    public interface IServiceOperation : ICancellable
    {
        IProgressInformation ProgressInformation { get; }
    }
}

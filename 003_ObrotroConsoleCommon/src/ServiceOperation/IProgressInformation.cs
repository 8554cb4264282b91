/*
 * Exposes read-only progress: a ProgressState, a percentage and a message.
 */
namespace Obrotro.Console.Common.ServiceOperation
{
    public interface IProgressInformation
    {
        ProgressState State { get; }
        double ProgressPercentage { get; }
        string ProgressMessage { get;  }
    }
}

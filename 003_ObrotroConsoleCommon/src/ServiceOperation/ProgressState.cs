/*
 * Lists four progress states read through IProgressInformation.State.
 */
namespace Obrotro.Console.Common.ServiceOperation
{
    public enum ProgressState
    {
        NotStarted,
        Running,
        Complete,
        Failed
    }
}

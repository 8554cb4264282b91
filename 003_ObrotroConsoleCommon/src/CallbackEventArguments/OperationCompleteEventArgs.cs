using System;

namespace Obrotro.Console.Common.CallbackEventArguments
{
    /// <summary>
    /// How an operation ended, handed to an <see cref="OperationCompleteHandler"/>.
    /// </summary>
    public class OperationCompleteArgs : EventArgs
    {
        public OperationCompleteArgs(OperationStatus status)
        {
            Status = status;
        }

        public OperationStatus Status { get; private set; }
    }

    /// <summary>
    /// How an operation ended and what it produced.
    /// </summary>
    public class OperationCompleteArgs<T> : OperationCompleteArgs
    {
        public OperationCompleteArgs(OperationStatus status, T result)
            : base(status)
        {
            Result = result;
        }

        public T Result { get; private set; }
    }
}

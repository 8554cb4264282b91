/*
 * Lists three outcomes an operation can report: success, cancellation or failure.
 */
#region

using System;

#endregion

namespace Obrotro.Console.Common.CallbackEventArguments
{
    #region Public Types

    public enum OperationStatus
    {
        Success,
        Canceled,
        Failed
    }

    #endregion
}

/*
 * Declares two delegate signatures, a plain one and one generic over T, for handlers that take a
 * sender and OperationCompleteArgs.
 */
using System;

namespace Obrotro.Console.Common.CallbackEventArguments
{
    public delegate void OperationCompleteHandler(object sender, OperationCompleteArgs args);
    public delegate void OperationCompleteHandler<T>(object sender, OperationCompleteArgs<T> args);
}

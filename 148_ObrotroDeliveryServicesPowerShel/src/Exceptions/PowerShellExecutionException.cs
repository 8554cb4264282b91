/*
 * Exception for failed PowerShell execution that keeps the originating ErrorRecord alongside the
 * usual message, inner-exception and serialization constructors.
 */
using System.Management.Automation;
using System.Runtime.Serialization;
using System;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Exceptions
{
   [Serializable]
   public class PowerShellExecutionException : Exception
   {
      public PowerShellExecutionException()
      {
      }

      public PowerShellExecutionException(string message)
         : base(message)
      {
      }

      public PowerShellExecutionException(string message, Exception innerException)
         : base(message, innerException)
      {
      }

      public PowerShellExecutionException(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }

      /// <summary>
      /// Uses the record's text as the message and the runtime exception as the inner exception, so
      /// errorRecord must not be null.
      /// </summary>
      public PowerShellExecutionException(ErrorRecord errorRecord, RuntimeException runtimeException)
         : base(errorRecord.ToString(), runtimeException)
      {
         ErrorRecord = errorRecord;
      }

      /// <summary>
      /// Left null by the other constructors.
      /// </summary>
      public ErrorRecord ErrorRecord { get; set; }
   }
}

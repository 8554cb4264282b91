/*
 * Signals failure reading or writing claims principal XML; the two-argument form wraps the
 * underlying cause.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
  public class ClaimsPrincipalXmlException : Exception
  {
    public ClaimsPrincipalXmlException()
    {
    }

    public ClaimsPrincipalXmlException(string message, Exception inner) : base(message, inner)
    {
    }
  }
}

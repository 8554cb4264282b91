/*
 * A composite presentation event with a plain EventArgs payload, declaring no members.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using System;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events
{
  public class NewClusterDeploymentEvent : CompositePresentationEvent<EventArgs>
  {
  }
}

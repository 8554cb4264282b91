using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// The run schedule, keyed by start time.
    /// </summary>
    [ConfigurationCollection(typeof(Schedule))]
    public class ScheduleCollection : ConfigurationElementCollection<TimeSpan, Schedule>
    {
    }
}

/*
 * A list of log consumers, filled at construction from any sequence of consumers.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    public class LogConsumerCollection : List<ILogConsumer>
    {
        public LogConsumerCollection(IEnumerable<ILogConsumer> consumers)
        {
            // Items are copied in order and duplicates are kept; a null sequence makes AddRange
            // throw.
            AddRange(consumers);
        }
    }
}

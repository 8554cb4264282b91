/*
 * Wraps one ticket string as a service location and gives it back unchanged both as its text and
 * as its ICA address. Equality and hashing use that string alone and accept null as a value.
 */
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents a ticket service address, whose value is used directly as the ICA address.
	/// </summary>
	public sealed class ServiceAddressTicket : ServiceLocation
	{
		private readonly string ticketVal;

		public ServiceAddressTicket(string value)
		{
			this.ticketVal = value;
		}

		public override string ToString()
        {
            return this.ticketVal;
        }

        public string toICAAddress()
        {
            return this.ticketVal;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return (ticketVal != null) ? ticketVal.GetHashCode() : 0;
        }

        /// <inheritdoc/>
        public override bool Equals(object o)
        {
            ServiceAddressTicket other = o as ServiceAddressTicket;
            if (other == null)
            {
                return false;
            }
            // string.Equals compares ordinally and with case, unlike ServiceAddress host matching;
            // two null tickets count as equal.
            if (ticketVal != null)
            {
                return ticketVal.Equals(other.ticketVal);
            }
            return other.ticketVal == null;
        }
    }
}

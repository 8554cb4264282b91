using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.ServiceLocator;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Assists with creating and validating the integrity of tickets passed as external tickets.
    /// </summary>
    public class TicketIntegrityHelper
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private const string LogoffTicketHmacName = "logoffTicket";
        private readonly Hmac hmac;
        /// <summary>
        /// \A and \Z anchor the match to the whole string, so any non-hex character anywhere
        /// rejects the ticket value.
        /// </summary>
        private static readonly Regex ValidTicketValuePattern = new Regex(@"\A[0-9a-fA-F]+\Z");

        /// <summary>
        /// Initializes a new instance of the <see cref="TicketIntegrityHelper"/> class.
        /// </summary>
        /// <param name="hmac">The HMAC used to ensure integrity within binary tickets.</param>
        public TicketIntegrityHelper(Hmac hmac = null)
        {
            // Without an injected HMAC the one registered under the logoff ticket name is
            // resolved, so protect and verify share the same key.
            this.hmac = hmac ?? ServiceLocation.GetInstance<Hmac>(LogoffTicketHmacName);
        }

        /// <summary>
        /// Creates the protected ticket values for the passed tickets.
        /// </summary>
        /// <param name="tickets">The tickets.</param>
        /// <returns>Values that are protected from tampering.</returns>
        public List<string> CreateProtectedTicketValues(IEnumerable<Ticket> tickets)
        {
            // A null ticket collection yields an empty list, never null.
            return tickets != null ? tickets.Select(CreateProtectedTicketValue).ToList() : new List<string>();
        }

        /// <summary>
        /// Creates a protected value from the given ticket.
        /// </summary>
        /// <param name="ticket">The binary ticket.</param>
        /// <returns>A string with hmac protection as well as base64 encoding.</returns>
        private string CreateProtectedTicketValue(Ticket ticket)
        {
            return hmac.IntegrityProtect(ticket.ToBase64());
        }

        /// <summary>
        /// Parses only the valid tickets from the given collection.
        /// </summary>
        /// <param name="externalTickets">The external tickets.</param>
        /// <returns>A list of ticket objects.</returns>
        public List<Ticket> ParseValidTicketValues(IEnumerable<string> externalTickets)
        {
            // Tickets that fail any check are dropped rather than failing the whole call, so the
            // result may be shorter than the input.
            return externalTickets != null ? externalTickets.Select(ParseAndValidateTicketValue)
                .Where(ticket => ticket != null)
                .ToList() : new List<Ticket>();
        }

        /// <summary>
        /// Parses the given external ticket value.
        /// </summary>
        /// <param name="externalTicketValue">The external ticket value.</param>
        /// <returns>A Ticket object if valid, otherwise <see langword="null"/>.</returns>
        private Ticket ParseAndValidateTicketValue(string externalTicketValue)
        {
            string base64Encoded;
            // The HMAC is checked before decoding, so nothing is parsed from a value that was
            // changed after protection.
            if (!hmac.IntegrityVerify(externalTicketValue, out base64Encoded))
            {
                Tracer.WriteError("Invalid ticket, no valid hmac found.");
                return null;
            }

            var ticket = Ticket.FromBase64(base64Encoded);
            if (ticket == null)
            {
                Tracer.WriteError("Invalid ticket, not base64 encoded.");
                return null;
            }

            // An empty value or one with non-hex characters is rejected even when the HMAC and
            // encoding are valid.
            if (string.IsNullOrEmpty(ticket.Value) || !ValidTicketValuePattern.IsMatch(ticket.Value))
            {
                Tracer.WriteError("Invalid ticket, empty or contains non-hex characters.");
                return null;
            }

            return ticket;
        }
    }
}

/*
 * Wraps a 30-character ticket string and the AccountIdentity it was issued for, splitting the
 * ticket into password and domain parts on request. Clearing the ticket in destroy is what
 * checkStatus tests, so the ticket and identity getters throw afterwards. The ticket type is
 * always CTXS1 from the single-instance MPSAuthTicketType.
 */
using System;

namespace com.obrotro.authentication.tokens {
    public class MPSAuthTicket : AccessToken {

        public MPSAuthTicket(String ticket, AccountIdentity userIdentity) {

            // The null check must come before the length check, which would otherwise throw
            // NullReferenceException.
            if (ticket == null) {
                throw new ArgumentException("Ticket must be non-null & non-empty");
            }
            if (ticket.Length != 30) {
                throw new ArgumentException("Ticket must be 30 characters");
            }
            if (userIdentity == null) {
                throw new ArgumentException("UserIdentity cannot be null");
            }
            this.ticket = ticket;
            ticketType = MPSAuthTicketType.CTXS1;
            this.userIdentity = userIdentity;
        }

        public String TicketType {
            get {
                return ticketType.Name;
            }
        }

        public string UserIdentity {
            get {
                checkStatus();
                return "[MPSAuthTicket for " + userIdentity + "]";
            }
        }

        public string ShortUserName {
            get {
                checkStatus();
                return userIdentity.getAccount();
            }
        }

        public String TicketValue {
            get {
                checkStatus();
                return ticket;
            }
        }
        public String TicketUser {
            get {
                checkStatus();
                String fullUser = userIdentity.getAccount("");
                if (fullUser.LastIndexOf("@") != -1) {
                    fullUser = fullUser.Substring(0, fullUser.LastIndexOf("@"));
                }
				return fullUser;
            }
        }
        public String TicketDomain {
            get {
                checkStatus();
                // For a 30-character ticket the split point is 30/2-1 = 14, so this is a backslash
                // plus characters 14 to 29, while TicketPassword takes characters 0 to 13; the two
                // parts do not overlap.
                return "\\" + ticket.Substring((ticket.Length / 2 - 1));
            }
        }
        public String TicketPassword {
            get {
                checkStatus();
                return ticket.Substring(0, (ticket.Length / 2) - 1);
            }
        }

        public AccountIdentity AccountIdentity {
            get {
                checkStatus();
                return userIdentity;
            }
        }

        public void destroy() {
            ticket = null;
        }

        private void checkStatus() {
            if(ticket == null) {
                throw new InvalidOperationException("Attempting to use a destroyed Access Token");
            }
        }

        private String ticket;
        private readonly MPSAuthTicketType ticketType;
        private readonly AccountIdentity userIdentity;
    }

    public class MPSAuthTicketType {

        /// <summary>
        /// The private constructor leaves CTXS1 as the only instance, so types can be compared by
        /// reference.
        /// </summary>
        private MPSAuthTicketType(String name) {
            this.Name = name;
        }

        public readonly static MPSAuthTicketType CTXS1 = new MPSAuthTicketType("CTXS1");

        public String Name {
            private set;
            get;
        }
    }
}

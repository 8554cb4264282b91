/*
 * Holds one account's SID, SAM name and UPN, and returns each through a getter; only the UPN may
 * be null.
 */
using System;

namespace com.obrotro.wing.types
{
    public class FullAccountInfo
    {
        private readonly string nameSAM;
        private readonly string nameSID;
        private readonly string nameUPN;

        public string getSAM()
        {
            return nameSAM;
        }

        public string getSID()
        {
            return nameSID;
        }

        public string getUPN()
        {
            return nameUPN;
        }

        /// <summary>
        /// The arguments come in the order SID, SAM, UPN; the SAM check runs first, so when both
        /// are null the SAM message is thrown.
        /// </summary>
        public FullAccountInfo(string nameSID, string nameSAM, string nameUPN)
        {
            if (nameSAM == null)
            {
                throw new ArgumentException("nameSAM cannot be null!");
            }

            if (nameSID == null)
            {
                throw new ArgumentException("nameSID cannot be null!");
            }

            this.nameSID = nameSID;
            this.nameSAM = nameSAM;
            this.nameUPN = nameUPN;
        }
    }
}

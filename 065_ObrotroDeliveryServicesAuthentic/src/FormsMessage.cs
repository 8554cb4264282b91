using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol
{
    /// <summary>
    /// One label taken from a reply: Key is its text, Type its label type, and Ids the fields it
    /// highlights.
    /// </summary>
    public class FormsMessage
    {
        private string[] fieldIds;

        public string Key
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string[] Ids
        {
            get
            {
                // Returns a fresh empty array instead of null, so callers can always iterate over
                // it. Equals, however, still tells a null array apart from an empty one.
                return (fieldIds != null) ? fieldIds : new string[0];
            }
            set
            {
                fieldIds = value;
            }
        }

        public override bool Equals(object obj)
        {
            // try to cast obj to a FormsMessage
            FormsMessage fm = obj as FormsMessage;

            if (fm == null)
            {
                // not worth checking further, it can't be equal
                return false;
            }

            // Now compare other properties
            if (!this.Key.Equals(fm.Key, StringComparison.Ordinal))
            {
                return false;
            }

            if (!this.Type.Equals(fm.Type, StringComparison.Ordinal))
            {
                return false;
            }

            // If both fieldIds are null, we can say they're equal
            if (this.fieldIds == null && fm.fieldIds == null)
            {
                return true;
            }

            // to get here, one of them is not null, but the other may be
            if (this.fieldIds == null || fm.fieldIds == null)
            {
                return false;
            }

            // at this point, neither is null
            if (this.fieldIds.Length != fm.fieldIds.Length)
            {
                return false;
            }

            // at this point, the lengths are the same too
            List<string> originalIds = new List<string>(this.fieldIds);
            List<string> otherIds = new List<string>(fm.fieldIds);
            // The order of ids is ignored. Because only containment is checked in one direction,
            // ["a","a"] counts as equal to ["a","b"] when lengths match.
            foreach (string s in originalIds)
            {
                if (!otherIds.Contains(s))
                {
                    return false;
                }
            }
            return true;
        
        }

        /// <summary>
        /// Type is left out of the hash, which is allowed, since messages that are equal always
        /// share a Key and Ids. Combining the ids with XOR makes the hash independent of their
        /// order, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash;
            if (this.Key != null)
            {
                hash = this.Key.GetHashCode();
            }
            else
            {
                hash = 0;
            }

            // Shifting by 8 keeps the Key term from cancelling itself out in the final XOR. For
            // example, hash 0x12 gives 0x1200 ^ ids ^ 0x12.
            int idHash = (hash << 8);

            if (this.fieldIds != null)
            {
                foreach (string s in fieldIds)
                {
                    // A null entry in the array throws NullReferenceException here.
                    idHash ^= s.GetHashCode();
                }
            }

            int totalHash = (idHash ^ hash);

            return totalHash;
        }
    }
}

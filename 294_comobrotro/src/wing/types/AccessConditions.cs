/*
 * Serializable, read-only record of the access conditions attached to a session, together with its
 * farm name and id.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.types
{
    [Serializable]
    public class AccessConditions 
    {

        public AccessConditions(string sessionId, List<string> conditions, string farmName, string farmId)
        {
            this.SessionId = sessionId;
            // The list is stored as passed, so later changes by the caller show through
            // Conditions.
            this.Conditions = conditions;
            this.FarmName = farmName;
            this.FarmId = farmId;
        }

        public string SessionId { get; private set; }

        public List<string> Conditions { get; private set; }

        public string FarmName { get; private set; }

        public string FarmId { get; private set; }
         
    }
}

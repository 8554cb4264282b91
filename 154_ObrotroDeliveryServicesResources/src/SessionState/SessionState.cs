/*
 * Models session state: a SessionState pairs an EnumerationType with a list of Session records,
 * each holding string identifiers and one flag, while LaunchIca wraps a single URL string. All
 * members are plain auto-properties with no checks, so references stay null until set.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState
{
    public class LaunchIca
    {
        public String Url
        {
            get;
            set;
        }
    }

    public class Session
    {
        public String Id
        {
            get;
            set;
        }

        public String InitialApp
        {
            get;
            set;
        }

        public Boolean InitialAppResourceAggregated
        {
            get;
            set;
        }
        public String InitialAppResourceId
        {
            get;
            set;
        }

        public String PublisherName
        {
            get;
            set;
        }

        public String ServerType
        {
            get;
            set;
        }

        public String LaunchIcaUrl
        {
            get;
            set;
        }
    }

    public class SessionState
    {
        /// <summary>
        /// EnumerationType defaults to Failed, its zero value, until assigned.
        /// </summary>
        public EnumerationType EnumerationType
        {
            get;
            set;
        }
        public List<Session> Sessions
        {
            get;
            set;
        }
    }
}

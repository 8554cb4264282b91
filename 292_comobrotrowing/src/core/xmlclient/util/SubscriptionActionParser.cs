/*
 * Converts the strings "subscribe" and "unsubscribe" to SubscriptionAction values, returning null
 * for anything else.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.util {
    public class SubscriptionActionParser : EnumParser<SubscriptionAction> {
        private const String SubscribeActionString = "subscribe";
        private const String UnsubscribeActionString = "unsubscribe";

        public SubscriptionActionParser() {
            var subscriptionActionMap = new Dictionary<String, SubscriptionAction>() {
                { SubscribeActionString, SubscriptionAction.SUBSCRIBE_APP },
                { UnsubscribeActionString, SubscriptionAction.UNSUBSCRIBE_APP },
            };
            
            // Fills the static tables shared by all EnumParser<SubscriptionAction> instances; each
            // construction rewrites the same two pairs.
            EnumParser<SubscriptionAction>.Initialize(subscriptionActionMap);
        }

        public SubscriptionAction? Parse(String value) {
            SubscriptionAction action;
            // Matching is exact and case-sensitive, so "Subscribe" or null yields null.
            if (!this.TryParse(value, out action))
                return null;

            return action;
        }
    }
}

/*
 * Defines the value types a subscription workflow passes around, and the contract an adaptor
 * implements to turn a subscribe or unsubscribe request into a result. A caller gives an adaptor a
 * UserData, a ResourceData and a SubscriptionData. The adaptor reports through HandlesResource
 * whether it takes that resource, and returns a SubscriptionResult holding a new subscription plus
 * client properties. Each data class checks its required arguments in the constructor and has only
 * private setters, and the property bags never change after construction, so updates produce new
 * instances. DefaultWorkflowAdaptor accepts any resource and only rewrites the status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.obrotro.wing.core;

using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    /// <summary>
    /// A case-insensitive map from each key to a list of strings, whose map is not altered after
    /// construction; Set and RemoveKeys return a new instance built from a copy. The lists
    /// themselves are shared between copies, because copying the map copies only the references to
    /// them.
    /// </summary>
    public class ImmutableStringProperties : ICloneable
    {
        /// <summary>
        /// Always built with OrdinalIgnoreCase, so "Color" and "color" name the same entry.
        /// </summary>
        readonly Dictionary<string, List<string>> immutableProperties;

        public ImmutableStringProperties()
            : this(new Dictionary<string, List<string>>())
        {
        }

        public ImmutableStringProperties(IDictionary<string, List<string>> properties)
        {
            // Copying a caller's dictionary into a case-insensitive one throws ArgumentException
            // if it holds keys that differ only by case, such as "Name" and "name". A null
            // argument gives an empty bag.
            this.immutableProperties = properties != null
                ? new Dictionary<string, List<string>>(properties, StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }

        public ImmutableStringProperties(ImmutableStringProperties original)
        {
            if (original == null) throw new ArgumentNullException("original");
            this.immutableProperties = new Dictionary<string, List<string>>(original.immutableProperties, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the inner map's own key view rather than a copy; since that map is not modified
        /// after construction, the view stays stable.
        /// </summary>
        public Dictionary<string, List<string>>.KeyCollection Keys
        {
            get { return this.immutableProperties.Keys; }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key, so use TryGetValue when the key may be
        /// absent. The list returned is the stored instance, not a copy.
        /// </summary>
        public List<string> this[string key]
        {
            get { return this.immutableProperties[key]; }
        }

        public bool TryGetValue(string key, out List<string> value)
        {
            return this.immutableProperties.TryGetValue(key, out value);
        }

        public Dictionary<string, List<string>> ToDictionary()
        {
            return new Dictionary<string, List<string>>(this.immutableProperties, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the map, assigns the key and wraps the result, and the wrapping copies it once
        /// more. Because lookup ignores case, Set("Color", x) on a bag holding "color" replaces
        /// that entry's value, while the stored key keeps its spelling "color".
        /// </summary>
        public ImmutableStringProperties Set(string key, List<string> value)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (value == null) throw new ArgumentNullException("value");
            var dictionary = this.ToDictionary();
            dictionary[key] = value;
            return new ImmutableStringProperties(dictionary);
        }

        /// <summary>
        /// Keys that are not present are skipped without error, but a null element in the array
        /// makes Dictionary.Remove throw ArgumentNullException.
        /// </summary>
        public ImmutableStringProperties RemoveKeys(params string[] keysToRemove)
        {
            if (keysToRemove == null) throw new ArgumentNullException("keysToRemove");
            var dictionary = this.ToDictionary();
            foreach (var key in keysToRemove) dictionary.Remove(key);
            return new ImmutableStringProperties(dictionary);
        }

        /// <summary>
        /// Uses the copy constructor, so the clone has its own map but the same list instances.
        /// </summary>
        public object Clone()
        {
            return new ImmutableStringProperties(this);
        }
    }

    /// <summary>
    /// Describes a resource offered for subscription. The constructor requires the id, title,
    /// description, the three collections and the properties, while behaviors, farmName and
    /// internalName may be null.
    /// </summary>
    public class ResourceData
    {
        public ResourceData(
            string id,
            string title,
            string description,
            ReadOnlyCollection<string> resourceTypes,
            ReadOnlyCollection<string> clientTypes,
            ReadOnlyCollection<string> keywords,
            ImmutableStringProperties properties,
            Dictionary<string, Behavior> behaviors,
            string farmName,
            string internalName,
            Context requestContext)
        {
            if (id == null) throw new ArgumentNullException("id");
            if (title == null) throw new ArgumentNullException("title");
            if (description == null) throw new ArgumentNullException("description");
            if (resourceTypes == null) throw new ArgumentNullException("resourceTypes");
            if (clientTypes == null) throw new ArgumentNullException("clientTypes");
            if (keywords == null) throw new ArgumentNullException("keywords");
            if (properties == null) throw new ArgumentNullException("properties");
            if (Behaviors != null && Behaviors.Count > 0 && requestContext == null) throw new ArgumentNullException("requestContext");
            
            this.Id = id;
            this.Title = title;
            this.Description = description;
            this.ResourceTypes = resourceTypes;
            this.ClientTypes = clientTypes;
            this.Keywords = keywords;
            this.Properties = properties;
            this.Behaviors = behaviors;
            this.RequestContext = requestContext;
            this.FarmName = farmName;
            this.InternalName = internalName;
        }

        public string Id { get; private set; }

        public string Title { get; private set; }

        public string InternalName { get; private set; }

        public string Description { get; private set; }

        public string FarmName { get; private set; }

        public ReadOnlyCollection<string> ResourceTypes { get; private set; }

        public ReadOnlyCollection<string> ClientTypes { get; private set; }

        public ReadOnlyCollection<string> Keywords { get; private set; }

        public ImmutableStringProperties Properties { get; private set; }

        public Context RequestContext { get; private set; }

        public Dictionary<string, Behavior> Behaviors { get; private set; }

    }

    /// <summary>
    /// Identity and state of one subscription. A null or empty id is rejected with
    /// ArgumentNullException, while status may be null. Adaptors change the state by building a new
    /// instance with a different status, as DefaultWorkflowAdaptor does with "subscribed" and
    /// "unsubscribed".
    /// </summary>
    public class SubscriptionData
    {
        public SubscriptionData(string id, string status, ImmutableStringProperties properties)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentNullException("id");
            if (properties == null) throw new ArgumentNullException("properties");
            this.Id = id;
            this.Status = status;
            this.Properties = properties;
        }

        public string Id { get; private set; }
        public string Status { get; private set; }
        public ImmutableStringProperties Properties { get; private set; }
    }

    /// <summary>
    /// HandlesResource tells whether the adaptor accepts a resource. The handle methods return a
    /// result instead of altering the subscription passed in, whose properties have no public
    /// setters.
    /// </summary>
    public interface IWorkflowAdaptor
    {
        string Name { get; }
        int Priority { get; }

        bool HandlesResource(ResourceData resource);

        SubscriptionResult HandleSubscribe(UserData user, ResourceData resource, SubscriptionData subscription);

        SubscriptionResult HandleUnsubscribe(UserData user, ResourceData resource, SubscriptionData subscription);
    }

    public interface IWorkflowInlineUpdate
    {
        void UpdateSubscriptionState(ResourceData resourceData, List<SubscriptionInfo> subscriptionInfo);
        void UpdateSubscriptionStates(List<ResourceData> resourcesData, List<SubscriptionInfo> subscriptionInfo);
        bool HandlesResource(ResourceData resource);
    }

    /// <summary>
    /// Pairs the updated subscription with properties for the client. Both are required, so an
    /// adaptor with nothing to report passes an empty ImmutableStringProperties.
    /// </summary>
    public class SubscriptionResult
    {
        public SubscriptionResult(SubscriptionData subscription, ImmutableStringProperties clientProperties)
        {
            if (subscription == null) throw new ArgumentNullException("subscription");
            if (clientProperties == null) throw new ArgumentNullException("clientProperties");
            this.Subscription = subscription;
            this.ClientProperties = clientProperties;
        }

        public SubscriptionData Subscription { get; private set; }

        public ImmutableStringProperties ClientProperties { get; private set; }
    }

    public class UserData
    {
        /// <summary>
        /// Both names must be non-empty, and either null or "" throws ArgumentNullException.
        /// </summary>
        public UserData(string userName, string domainName)
        {
            if (string.IsNullOrEmpty(userName)) throw new ArgumentNullException("userName");
            if (string.IsNullOrEmpty(domainName)) throw new ArgumentNullException("domainName");
            this.UserName = userName;
            this.DomainName = domainName;
        }

        public string UserName { get; private set; }
        public string DomainName { get; private set; }
    }

    /// <summary>
    /// Fallback adaptor with priority 0, whose HandlesResource returns true for any resource.
    /// </summary>
    public class DefaultWorkflowAdaptor : IWorkflowAdaptor
    {
        public string Name
        {
            get { return "Default Workflow Adaptor"; }
        }

        public int Priority
        {
            get { return 0; }
        }

        public bool HandlesResource(ResourceData resource)
        {
            return true;
        }

        /// <summary>
        /// Keeps the incoming id and property bag, sets the status to "subscribed" and returns
        /// empty client properties; user and resource are not read. A null subscription throws
        /// NullReferenceException when its Id is read.
        /// </summary>
        public SubscriptionResult HandleSubscribe(UserData user, ResourceData resource, SubscriptionData subscription)
        {
            var newSubscription = new SubscriptionData(subscription.Id, "subscribed", subscription.Properties);
            return new SubscriptionResult(newSubscription, new ImmutableStringProperties());
        }

        /// <summary>
        /// Mirrors HandleSubscribe with the status "unsubscribed". The same property bag instance
        /// carries over unchanged into the new subscription.
        /// </summary>
        public SubscriptionResult HandleUnsubscribe(UserData user, ResourceData resource, SubscriptionData subscription)
        {
            var newSubscription = new SubscriptionData(subscription.Id, "unsubscribed", subscription.Properties);
            return new SubscriptionResult(newSubscription, new ImmutableStringProperties());
        }
    }
}

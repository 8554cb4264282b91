/*
 * Declares composite presentation events whose only role is to fix the payload type published
 * through the event aggregator. Each one carries a site, a site list, an exception or a flag.
 */
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Microsoft.Practices.Composite.Presentation.Events;
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model.Events
{
    public class ShowCreateSiteWizardEvent : CompositePresentationEvent<EventArgs>
    {
    }
    public class SiteChangedEvent : CompositePresentationEvent<SiteSummary>
    {
    }
    public class SitesChangedEvent : CompositePresentationEvent<List<SiteSummary>>
    {
    }
    public class SitesRefreshFailedEvent : CompositePresentationEvent<Exception>
    {
    }
    /// <summary>
    /// The list view model's subscriber ignores this flag and only sets IsLoading.
    /// </summary>
    public class SitesRefreshStartedEvent : CompositePresentationEvent<Boolean>
    {
    }
}

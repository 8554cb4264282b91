/*
 * Declares the protocol enumerator contract and its consumer and factory interfaces. Initialise
 * takes a service challenge, the primary and service token lifetimes and extra protocol headers,
 * the same four values that the first properties expose. The other members give service URLs, a
 * second challenge and the request token choices, and FindProtocol looks up one choice by protocol
 * name.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator
{
    public interface IProtocolEnumerator
    {
        ObneZoChallenge ServiceChallenge { get; }

        TimeSpan PrimaryTokenLifeTime { get; }

        TimeSpan ServiceTokenLifeTime { get; }

        IDictionary<string, string> ExtraProtocolHeaders { get; }

        void Initialise(ObneZoChallenge serviceChallenge, TimeSpan primaryTokenLifeTime, TimeSpan serviceTokenLifeTime, IDictionary<string, string> extraProtocolHeaders);

        string ServiceUrl { get; }

        RequestTokenChoices ProtocolChoices { get; }

        string TokenForServiceUrl { get; }

        string ProtocolsServiceUrl { get; }

        ObneZoChallenge TokenForServiceChallenge { get; }

        RequestTokenChoices GetProtocolListForService();

        RequestTokenChoice FindProtocol(string protocolName);
    }

    public interface IProtocolEnumeratorConsumer
    {
        IProtocolEnumerator ProtocolEnumerator { get; set; }
    }

    public interface IProtocolEnumeratorFactory
    {
        IProtocolEnumerator CreateInstance();
    }
}

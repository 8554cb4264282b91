/*
 * Shared cmdlet noun, so the Add and Remove verbs both target DSPeerResolutionService.
 */
namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Cmdlets
{
    public static class PeerResolutionServiceCmdletConstants
    {
        public const string PeerResolutionServiceNoun = "DSPeerResolutionService";
    }
}

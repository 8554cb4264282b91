/*
 * Adds Reset and a free-form Tag object to the synchronous Invoke contract.
 */
namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public interface ICommonDialog : ISyncInvoker
    {
        void Reset();
        object Tag { get; set; }
    }
}

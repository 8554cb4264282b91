 /*
  * Gives a component a read-write slot for the per-session StoreProxyState.
  */
 namespace Obrotro.Web.StoreProxy.Models
{
     public interface IStoreProxyStateConsumer
     {
         StoreProxyState StoreProxyState { get; set; }
     }
 }

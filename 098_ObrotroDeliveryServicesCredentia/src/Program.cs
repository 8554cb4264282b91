/*
 * Entry point that hands a single CredentialWalletServiceHost instance to ServiceBase.Run, which
 * blocks while the service runs.
 */
using System.ServiceProcess;

namespace Obrotro.DeliveryServices.CredentialWallet.ServiceHost
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[] 
			{
				new CredentialWalletServiceHost()
			};

            ServiceBase.Run(servicesToRun);
        }
    }
}

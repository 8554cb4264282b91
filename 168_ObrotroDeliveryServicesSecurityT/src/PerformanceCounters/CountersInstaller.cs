using System.ComponentModel;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    /// <summary>
    /// The installer to install all the performance counters
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Initializes a new instance of the CountersInstaller class.
        /// </summary>
        public CountersInstaller()
        {
            // SingleInstance fits because the counters are created without instance names; both
            // counter sets share the one category.
            PerformanceCounterInstaller installer = new PerformanceCounterInstaller()
                                                     {
                                                         CategoryName = Constants.Category,
                                                         CategoryHelp = Constants.Category,
                                                         CategoryType = PerformanceCounterCategoryType.SingleInstance
                                                     };

            // Deserialization counters (token deserialisation and token assertion parsing)
            installer.Counters.AddRange(DeserializePerformanceCounter.CreateCounterCreationData());
            // Encryption details counters (claims encryption and token serialisation)
            installer.Counters.AddRange(SerializePerformanceCounter.CreateCounterCreationData());

            // Both counters' creation data must be added before the installer is registered, since
            // the category is created with its full counter list at install time.
            Installers.Add(installer);
        }
    }
}

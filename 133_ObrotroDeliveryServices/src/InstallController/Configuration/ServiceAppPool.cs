namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    /// <summary>
    /// The backed up application pool of a web application instance and the virtual account it runs
    /// as ("IIS APPPOOL\name").
    /// </summary>
    public class ServiceAppPool
    {
        public ServiceAppPool(string name, string account)
        {
            Name = name;
            Account = account;
        }

        public string Name { get; private set; }

        public string Account { get; private set; }
    }
}

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    public static class Constants
    {
        public const string WebReceiverEventSource = "Obrotro Receiver for Web";

        // The name of the folder which contains extra receiver clients
        public const string CLIENTS_FOLDER_NAME = "clients";

        // The virtual path (relative to the web root) associated
        // with the clients folder
        public const string CLIENTS_VIRTUAL_SUB_FOLDER = "/" + CLIENTS_FOLDER_NAME;

        // Holds the string for making the Receiver Clients folder
        public const string TARGET_CLIENTS_FOLDER_FORMATTER = @"{0}\Receiver Clients";

        //////////////////////////////////////////////
        // registry entries

        // UI registry path for the installdir for
        // Receiver for NPN
        public const string DS_REGISTRY_PATH = @"Software\Obrotro\DeliveryServices";

        // the key for the installdir for
        // Receiver for NPN
        public const string DS_INSTALL_DIR_KEY = "InstallDir";
    }
}

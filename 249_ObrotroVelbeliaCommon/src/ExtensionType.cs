namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Kind of an extension, used to look it up through the engine.
    /// </summary>
    public enum ExtensionType
    {
        Configuration,
        Package,
        Workflow,
        UserInterface,
        Resource,
        Detection,
        General,
        Test,
        None,
        StartupIndicator,
        AnswerFile,
        Location,
        // Names that other versions of the extensions use for the kinds above.
        ConfigurationProvider = Configuration,
        Core = Configuration,
        TaskProvider = Package,
        PackageProvider = Package,
        Ui = UserInterface,
        RESOURCE = Resource,
        Common = General,
    }
}

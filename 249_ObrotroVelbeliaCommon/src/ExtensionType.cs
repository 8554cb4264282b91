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
    }
}

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// a variant of IConfigurableFeatureInstance for Framework Use
    ///     cant go into feature constants as that assembly is too low level to include dependecies on framework
    /// </summary>
    public enum FeatureConfigurationType
    {
        /// <summary>
        /// Used by the framework in the same role as IConfigurableFeatureInstance.ConfigTypeName.
        /// </summary>
        WebApplication, // facilitate the creation of a web (or other) application within the IIS Instance
        Executable, // call out to an executable, useful for an installer that is EXE shipped (dot net 4.0)
        Web,
        Dotnet,
        DotNetLocalMachineConfiguration,
        Agent,
        Xml,
        GeneralServiceConfig,
        Global,
        FileSystem,
        Linking
    }
}

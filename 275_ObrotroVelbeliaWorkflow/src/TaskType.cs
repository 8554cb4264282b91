namespace Obrotro.Velbelia.Workflow
{
    /// <summary>
    /// Enumeration describing execution type.
    /// </summary>
    public enum TaskType { Exe = 0, ManagedDll };
}

namespace com.obrotro.wing.core
{
    /// <summary>
    /// Marks an object that a resource carries to act on it, such as launching it or controlling
    /// its sessions. A resource holds its behaviors by name.
    /// </summary>
    public interface Behavior
    {
    }
}

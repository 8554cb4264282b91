namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    /// <summary>
    /// What the shell is shown for a dictionary node: its name and the dictionary.
    /// </summary>
    public class ObjectWrapper<TName, TObject>
    {
        public ObjectWrapper(TName name, TObject value)
        {
            Name = name;
            Value = value;
        }

        public TName Name { get; private set; }

        public TObject Value { get; private set; }

        public override string ToString()
        {
            return Name == null ? string.Empty : Name.ToString();
        }
    }
}

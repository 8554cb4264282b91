namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Holds the information about a column within a database.
    /// </summary>
    public sealed class ColumnInformation
    {
        private string _name;
        private string _typeName;

        /// <summary>
        /// Only this assembly creates instances; the name and type name are stored as given,
        /// without checks.
        /// </summary>
        internal ColumnInformation(string name, string typeName)
        {
            _name = name;
            _typeName = typeName;
        }

        /// <summary>
        /// Gets the column name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the column type name.
        /// </summary>
        public string TypeName
        {
            get { return _typeName; }
        }
    }
}

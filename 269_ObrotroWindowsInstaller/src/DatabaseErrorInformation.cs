namespace Obrotro.WindowsInstaller
{
    /// <summary>
    /// Holds the information about a database database error.
    /// </summary>
    public sealed class DatabaseErrorInformation
    {
        private DatabaseError _error;
        private string _columnName;

        /// <summary>
        /// Only this assembly creates instances. The error and column name are stored as given,
        /// without validation.
        /// </summary>
        internal DatabaseErrorInformation(DatabaseError error, string columnName)
        {
            _error = error;
            _columnName = columnName;
        }

        /// <summary>
        /// Gets the database error.
        /// </summary>
        public DatabaseError Error
        {
            get { return _error; }
        }

        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        public string ColumnName
        {
            get { return _columnName; }
        }
    }
}

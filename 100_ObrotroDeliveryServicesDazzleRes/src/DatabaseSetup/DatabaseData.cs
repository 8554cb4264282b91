namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
	/// <summary>
	/// Where the store's subscription database lives: server, database name, the folder of its
	/// files and the connection string the store uses.
	/// </summary>
	public class DatabaseData
	{
		public string ServerName { get; private set; }

		public string DatabaseName { get; private set; }

		public string FolderName { get; private set; }

		public string ConnectionString { get; private set; }

		public DatabaseData(string serverName, string databaseName, string folderName, string connectionString)
		{
			this.ServerName = serverName;
			this.DatabaseName = databaseName;
			this.FolderName = folderName;
			this.ConnectionString = connectionString;
		}
	}
}

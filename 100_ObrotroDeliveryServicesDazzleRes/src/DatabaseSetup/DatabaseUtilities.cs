using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
	/// <summary>
	/// Removes the store's subscription database from its SQL Server and the folder that held its
	/// files.
	/// </summary>
	public static class DatabaseUtilities
	{
		private const string DropDatabaseSql =
			"IF DB_ID(@databaseName) IS NOT NULL " +
			"BEGIN " +
			"DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@databaseName) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@databaseName); " +
			"EXEC (@sql) " +
			"END";

		public static void DeleteDatabaseAndFolder(DatabaseData databaseData)
		{
			// The database is dropped from master, as it cannot be dropped while in use.
			var builder = new SqlConnectionStringBuilder(databaseData.ConnectionString) { InitialCatalog = "master" };
			if (!string.IsNullOrEmpty(databaseData.ServerName))
			{
				builder.DataSource = databaseData.ServerName;
			}

			Trace.WriteLine(string.Format("Dropping database '{0}' on '{1}'", databaseData.DatabaseName, builder.DataSource));
			using (var connection = new SqlConnection(builder.ConnectionString))
			using (var command = connection.CreateCommand())
			{
				command.CommandText = DropDatabaseSql;
				command.Parameters.AddWithValue("@databaseName", databaseData.DatabaseName);
				connection.Open();
				command.ExecuteNonQuery();
			}

			if (!string.IsNullOrEmpty(databaseData.FolderName) && Directory.Exists(databaseData.FolderName))
			{
				Directory.Delete(databaseData.FolderName, true);
			}
		}
	}
}

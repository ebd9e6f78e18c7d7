using System;
using System.Data;
using Vallerio.DataSlave.Schema;

namespace Vallerio.DataSlave.Common
{
	/// <summary>
	/// Creates, lists and describes the objects of a database. Failures return false (or an empty
	/// result) and leave their message in LastError.
	/// </summary>
	public abstract class DDLManager
	{
		protected string _lastError = string.Empty;

		/// <summary>
		/// The message of the last failure.
		/// </summary>
		public string LastError
		{
			get { return _lastError; }
		}

		/// <summary>
		/// True when the connection opens.
		/// </summary>
		public virtual bool TestConnection(IDbConnection connection)
		{
			_lastError = DataHelper.ValidateConnection(connection);
			return _lastError.Length == 0;
		}

		public virtual bool TableExists(IDbConnection connection, string tableName)
		{
			return Array.IndexOf(GetTables(connection), tableName) >= 0;
		}

		public virtual bool ViewExists(IDbConnection connection, string viewName)
		{
			return Array.IndexOf(GetViews(connection), viewName) >= 0;
		}

		public virtual bool ProcedureExists(IDbConnection connection, string procedureName)
		{
			return Array.IndexOf(GetStoredProcedures(connection), procedureName) >= 0;
		}

		public abstract bool CreateDatabase(IDbConnection connection);
		public abstract bool CreateTable(IDbConnection connection, DataTable schema, string tableName);
		public abstract bool DeleteTable(IDbConnection connection, string tableName);
		public abstract string[] GetTables(IDbConnection connection);
		public abstract string[] GetViews(IDbConnection connection);
		public abstract string[] GetStoredProcedures(IDbConnection connection);
		public abstract SchemaTable GetTableSchema(IDbConnection connection, string tableName);
	}
}

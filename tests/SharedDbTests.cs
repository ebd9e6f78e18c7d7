/*
 * Checks the DataHelper routines shared by the database steps, which cover name quoting, schema
 * building, command building, preview, validation and table listing. It also checks how the
 * DatabaseView control handles selection and SQL entry. Each database test works on a fresh empty
 * file in the temp folder. The insert, update and select commands are all built from one schema
 * and run in sequence on a single open connection.
 */
using System;
using System.Data;
using System.IO;
using Stubs.OleDb;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Schema;
using Vallerio.DataSlave.UI.Controls;
using Xunit;

namespace DataSlave.Tests
{
	public class SharedDbTests
	{
		static OleDbConnection NewDatabase()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdb");
			File.WriteAllBytes(file, new byte[0]);
			return new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file);
		}

		[Fact]
		public void NamesAreBracketedPartByPartAndMadeSafe()
		{
			// Each dot-separated part is bracketed, and a closing bracket inside a name is
			// doubled.
			Assert.Equal("[dbo].[Ord]]ers]", DataHelper.BracketName("dbo.Ord]ers"));
			Assert.Equal("Zip_Postal Code", DataHelper.SafeName("Zip/Postal Code"));
			// By default the slash becomes an underscore and the space is kept; with false the
			// space is replaced too.
			Assert.Equal("Zip_Postal_Code", DataHelper.SafeName("Zip/Postal Code", false));
			Assert.False(DataHelper.IsSafeName("First Name"));
		}

		[Fact]
		public void TableFromADataTableIsWrittenAndUpdatedThroughParameters()
		{
			DataTable source = new DataTable("Source");
			source.Columns.Add("Id", typeof(int));
			source.Columns.Add("First Name", typeof(string)).MaxLength = 40;
			source.PrimaryKey = new[] { source.Columns[0] };
			// The schema takes the key flag from PrimaryKey and the length from MaxLength.
			SchemaTable schema = DataHelper.CreateSchema(source);
			Assert.True(schema.Columns["Id"].IsKey);
			Assert.Equal(40, schema.Columns["First Name"].Length);

			OleDbConnection conn = NewDatabase();
			conn.Open();
			new OleDbCommand(DataHelper.BuildCreateTableSQL(source, "My Table"), conn).ExecuteNonQuery();
			// The table is created under a name with a space, and the schema is renamed to match
			// so the built commands target it.
			schema.TableName = "My Table";
			OleDbCommand select = DataHelper.BuildSelectSQL(schema, false, conn, true);
			OleDbCommand insert = DataHelper.BuildInsertSQL(schema, conn, true);
			OleDbCommand update = DataHelper.BuildUpdateSQL(schema, conn, true);
			// The update sets the non-key column and filters on the key, using positional ?
			// markers.
			Assert.Equal("UPDATE [My Table] SET [First Name] = ? WHERE [Id] = ?", update.CommandText);
			insert.Parameters["@Id"].Value = 1;
			// Parameters are named after the safe names, so "First Name" becomes @First_Name.
			insert.Parameters["@First_Name"].Value = "Ann";
			insert.ExecuteNonQuery();
			update.Parameters["@Id"].Value = 1;
			update.Parameters["@First_Name"].Value = "Bea";
			update.ExecuteNonQuery();
			select.Parameters["@Id"].Value = 2;
			// Key 2 was never inserted, so the select finds no row and the scalar is null.
			Assert.Null(select.ExecuteScalar());
			conn.Close();

			// The connection is closed here, and GetPreviewRecords and AvailableTables are still
			// expected to work on it.
			DataTable preview = DataHelper.GetPreviewRecords(new OleDbCommand("SELECT * FROM [My Table]", conn));
			Assert.Equal("Bea", preview.Rows[0]["First Name"]);
			Assert.True(DataHelper.CreateSchema(preview).Columns["Id"].IsKey);
			Assert.Equal(new[] { "My Table" }, DataHelper.AvailableTables(conn));
		}

		[Fact]
		public void MissingDatabaseAndBadSourceFailValidation()
		{
			OleDbConnection conn = NewDatabase();
			// An empty string means the connection is valid; the new empty file is enough to pass.
			Assert.Equal("", DataHelper.ValidateConnection(conn));
			// A missing table fails record-source validation.
			Assert.NotEqual("", DataHelper.ValidateRecordSource(new OleDbCommand("SELECT * FROM [Nothing]", conn)));
			Assert.NotEqual("", DataHelper.ValidateConnection(new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=/nonexistent/x.mdb")));
		}

		[Fact]
		public void DatabaseViewReselectsBySourceAndEditsTheSQLEntry()
		{
			DatabaseView view = new DatabaseView();
			int selections = 0, edits = 0;
			view.SelectionChanged += delegate { selections++; };
			view.SQLChanged += delegate { edits++; };
			view.AddRange(QueryType.Table, new[] { "A", "B" });
			view.Add(QueryType.Custom, "");
			view.SelectItem(new DatabaseItem(QueryType.Table, "B"));
			Assert.Equal("B", view.SelectedItem.Name);
			// Selection matches on both type and name, so B as a View finds nothing and clears the
			// selection.
			view.SelectItem(new DatabaseItem(QueryType.View, "B"));
			Assert.Null(view.SelectedItem);
			view.SelectItem(new DatabaseItem(QueryType.Custom, "old text"));
			// Typing into the SQL box renames the selected custom item to the typed text and
			// raises SQLChanged once.
			TestHome.Find<System.Windows.Forms.TextBox>(view).Text = "SELECT 1";
			Assert.Equal(QueryType.Custom, view.SelectedItem.Type);
			Assert.Equal("SELECT 1", view.SelectedItem.Name);
			Assert.Equal(1, edits);
			// The three SelectItem calls each count as one selection; the typed edit does not add
			// another.
			Assert.Equal(3, selections);
		}
	}
}

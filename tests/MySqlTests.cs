/*
 * Tests the MySQL read and write functions against a live database, both as maps run in batches
 * and through their property wizards. Each test creates tables with random names and records them
 * in _tables, so Dispose drops them afterwards; xUnit builds a new instance for every test, so the
 * list belongs to one test. Props fills in the shared login, NewMap links a batch-master read into
 * a write, Run collects the output lines, and Scalar and Sql open a new connection for every
 * statement. Wizard tests register their window callbacks before the call that opens the modal
 * dialog, because that call blocks until the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.TableFunctions.MySql;
using Vallerio.DataSlave.UI.Controls;
using Vallerio.DataSlave.UI.Dialogs;
using Vallerio.DataSlave.UI.Wizard;
using Xunit;

namespace DataSlave.Tests
{
	/// <summary>Against the local MariaDB that setup.sh starts; each test makes and drops its own tables.</summary>
	public class MySqlTests : IDisposable
	{
		/// <summary>
		/// Used only by the checking helpers. The maps connect through the settings that Props
		/// fills in, which must point at the same server and database for the row checks to see
		/// what the maps wrote.
		/// </summary>
		private const string Connection = "Server=127.0.0.1;Port=3306;Database=dataslave_test;Uid=dataslave;Pwd=dataslave";
		private readonly List<string> _tables = new List<string>();

		[Fact]
		public void MapReadsTwoBatchesAndInsertsThenSavedAndOpenedUpdatesByKey()
		{
			// Five source rows with NewMap's default batch size of 3 make two batches, ids 1–3 and
			// then 4–5, which is why a "Batch 2..." line appears.
			string src = Table(1, "a", 2, "b", 3, "c", 4, "d", 5, "e"), dst = Table();
			Map map = NewMap(Props(new MySqlReadProperties(), r => r.Query = src), Props(new MySqlWriteProperties(), w => w.Table = dst));
			Assert.Contains("Batch 2...", Run(map));
			Assert.Equal("1a 2b 3c 4d 5e", Rows(dst));

			// Rows 2 to 5 change and row 1 does not. The expected line belongs to the second
			// batch: ids 4 and 5 already exist in dst, so both are updated by key rather than
			// inserted.
			Sql("UPDATE " + src + " SET name = CONCAT(name, 'x') WHERE id > 1");
			// Saving and reloading the map means the second run uses the persisted query, table
			// and batch settings, not the objects built in memory.
			string file = System.IO.Path.GetTempFileName();
			map.Save(file);
			map = Map.Load(file);
			System.IO.File.Delete(file);
			Assert.Contains("2 records Written. (0 deleted, 2 updated, 0 inserted)", Run(map));
			Assert.Equal("1a 2bx 3cx 4dx 5ex", Rows(dst));
		}

		[Fact]
		public void RemoveExistingRowsEmptiesTheTableOnTheFirstBatchOnly()
		{
			// dst starts with row 9/z. That row must be gone at the end, which shows the existing
			// rows were removed.
			string src = Table(1, "a", 2, "b", 3, "c", 4, "d"), dst = Table(9, "z");
			// The query returns ids 2–4 and the batch size is 2, so batches hold ids 2–3 and then
			// id 4. The expected line is batch two's single insert. If removal ran again on batch
			// two, rows 2 and 3 would be lost and the check "2b 3c 4d" would fail.
			Map map = NewMap(Props(new MySqlReadProperties(), r => { r.QueryType = QueryType.SQL; r.Query = "SELECT id, name FROM " + src + " WHERE id > 1"; }),
				Props(new MySqlWriteProperties(), w => { w.Table = dst; w.RemoveExistingRows = true; }), 2);
			Assert.Contains("1 records Written. (0 deleted, 0 updated, 1 inserted)", Run(map));
			Assert.Equal("2b 3c 4d", Rows(dst));
		}

		[Fact]
		public void ReadWizardReportsAWrongPasswordListsDatabasesAndTablesAndPreviewsRows()
		{
			string src = Table(1, "a", 2, "b"), error = null;
			string[] databases = null, tables = null;
			DataTable preview = null;
			MySqlRead read = new MySqlRead();
			// The callback polls on a timer, so it runs while DisplayPropertyPage below holds the
			// wizard open modally.
			TestHome.WhenShown<MySqlReadPropertiesWizard>(w =>
			{
				Connect(w, "wrong");
				// Registered before Next so that the error box raised by the wrong password is
				// caught. Its text is read from a private field, and the box is closed so the
				// password can be corrected and Next tried again.
				TestHome.OnShown("MessageBoxForm", box => { error = (string)TestHome.Field(box, "msgbox_text"); box.DialogResult = DialogResult.OK; });
				TestHome.Next(w);
				((TextBox)TestHome.Field(w, "txtPassword")).Text = "dataslave";
				TestHome.Next(w);
				ComboBox cbo = (ComboBox)TestHome.Field(w, "cboDatabase");
				databases = cbo.Items.Cast<string>().ToArray();
				cbo.SelectedItem = "dataslave_test";
				TestHome.Next(w);
				DatabaseView view = (DatabaseView)TestHome.Field(w, "dbvDatabase");
				// Selecting the source table here is what later becomes the read's Query, as the
				// last assert checks.
				view.SelectItem(new DatabaseItem(QueryType.Table, src));
				tables = new[] { view.SelectedItem.Name };
				TestHome.Next(w);
				// The as-cast leaves preview null if the grid is bound to anything other than a
				// DataTable.
				preview = ((DataGrid)TestHome.Field(w, "grdPreview")).DataSource as DataTable;
				TestHome.Next(w);
			});
			Assert.True(read.DisplayPropertyPage());
			Assert.Contains("Access denied for user 'dataslave'", error);
			Assert.Contains("dataslave_test", databases);
			Assert.Equal(src, tables[0]);
			// Each preview row is read as id followed by name, so the two rows give "1a 2b".
			Assert.Equal("1a 2b", string.Join(" ", preview.Rows.Cast<DataRow>().Select(r => r[0] + "" + r[1])));
			Assert.Equal(src, ((MySqlReadProperties)read.Properties).Query);
		}

		[Fact]
		public void WriteWizardCreatesTheMatchingTableFromTheInput()
		{
			// The wizard derives the new table from this schema: int with a primary key, a string
			// with MaxLength 20 and a decimal, which the schema check below expects as int(11)
			// PRI, varchar(20) and decimal(28,8).
			DataTable source = new DataTable();
			source.Columns.Add("id", typeof(int));
			source.Columns.Add("name", typeof(string)).MaxLength = 20;
			source.Columns.Add("amount", typeof(decimal));
			source.PrimaryKey = new[] { source.Columns[0] };
			// The name is made here rather than through Table because the wizard creates the
			// table. It is recorded in _tables before creation, so Dispose drops it even if the
			// test stops partway.
			string name = "ds_" + Guid.NewGuid().ToString("N").Substring(0, 12), matches = null;
			_tables.Add(name);
			MySqlWrite write = new MySqlWrite();
			write.Inputs[0].Value = source;
			TestHome.WhenShown<MySqlWritePropertiesWizard>(w =>
			{
				Connect(w, "dataslave");
				TestHome.Next(w);
				((ComboBox)TestHome.Field(w, "cboDatabase")).SelectedItem = "dataslave_test";
				TestHome.Next(w);
				// These three handlers answer the dialogs of the first creation in turn: the name
				// prompt, the SQL confirmation and the closing message.
				TestHome.OnShown("NameDialog", d => { ((NameDialog)d).ObjectName = name; d.DialogResult = DialogResult.OK; });
				TestHome.OnShown("SQLDialog", d => d.DialogResult = DialogResult.OK);
				TestHome.OnShown("MessageBoxForm", d => d.DialogResult = DialogResult.OK);
				((Button)TestHome.Field(w, "butCreateTable")).PerformClick();
				matches = ((Label)TestHome.Field(w, "lblMatches")).Text;
				// Created again over a table with a row: the overwrite accepted drops the old table.
				Sql("INSERT INTO " + name + " (id) VALUES (1)");
				// The accept button is clicked through BeginInvoke instead of setting
				// DialogResult, so the dialog's own accept handling runs once the dialog is
				// processing messages.
				TestHome.OnShown("NameDialog", d => { ((NameDialog)d).ObjectName = name; d.BeginInvoke((Action)((NameDialog)d).AcceptButton.PerformClick); });
				// OnShown matches windows by class name, so the handler for the second message box
				// is registered only after the first box is answered. Otherwise it could catch the
				// box that is still open. The SQL dialogs below are chained the same way.
				TestHome.OnShown("MessageBoxForm", ask => { ask.DialogResult = DialogResult.Yes; TestHome.OnShown("MessageBoxForm", d => d.DialogResult = DialogResult.OK); });
				TestHome.OnShown("SQLDialog", drop => { drop.DialogResult = DialogResult.OK; TestHome.OnShown("SQLDialog", d => d.DialogResult = DialogResult.OK); });
				((Button)TestHome.Field(w, "butCreateTable")).PerformClick();
				TestHome.Next(w);
			});
			Assert.True(write.DisplayPropertyPage());
			Assert.Equal(name, ((MySqlWriteProperties)write.Properties).Table);
			Assert.Equal("All source columns map to destination columns", matches);
			// CONCAT_WS skips NULLs but not empty strings, so columns that are not keys keep a
			// trailing space, as in "name varchar(20) ,".
			Assert.Equal("id int(11) PRI,name varchar(20) ,amount decimal(28,8) ", Scalar("SELECT GROUP_CONCAT(CONCAT_WS(' ', COLUMN_NAME, COLUMN_TYPE, COLUMN_KEY) ORDER BY ORDINAL_POSITION) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = ?p0", name));
			// A count of zero shows the table holding the inserted row was replaced, not reused.
			Assert.Equal("0", Scalar("SELECT COUNT(*) FROM " + name));
		}

		public void Dispose()
		{
			// IF EXISTS covers names that were recorded but never created.
			foreach (string table in _tables)
				Sql("DROP TABLE IF EXISTS " + table);
		}

		/// <summary>A new table (id key, name) with the rows given as id, name pairs.</summary>
		private string Table(params object[] rows)
		{
			// Twelve hex digits of a new Guid keep table names apart across tests and runs.
			string name = "ds_" + Guid.NewGuid().ToString("N").Substring(0, 12);
			_tables.Add(name);
			Sql("CREATE TABLE " + name + " (id INT PRIMARY KEY, name VARCHAR(20))");
			// Values are taken two at a time as id and name, so the count must be even.
			for (int i = 0; i < rows.Length; i += 2)
				Sql("INSERT INTO " + name + " VALUES (?p0, ?p1)", rows[i], rows[i + 1]);
			return name;
		}

		/// <summary>
		/// The setter runs after the shared login, so a test can override any of those fields.
		/// </summary>
		private static T Props<T>(T props, Action<T> set) where T : MySqlProperties
		{
			props.Server = "127.0.0.1";
			props.Username = props.Password = "dataslave";
			props.Database = "dataslave_test";
			set(props);
			return props;
		}

		/// <summary>MySqlRead, the batch master reading batches of 3 (or the size given), linked into MySqlWrite.</summary>
		private static Map NewMap(MySqlReadProperties readProps, MySqlWriteProperties writeProps, int batchSize = 3)
		{
			Map map = new Map();
			MySqlRead read = (MySqlRead)map.Functions.Add(new MySqlRead());
			MySqlWrite write = (MySqlWrite)map.Functions.Add(new MySqlWrite());
			read.Properties = readProps;
			write.Properties = writeProps;
			read.BatchMaster = true;
			map.BatchSize = batchSize;
			// Link returns null when the output and input cannot be linked; the assert fails the
			// test at that point.
			Assert.NotNull(map.Link(read.Outputs[0], write.Inputs[0]));
			return map;
		}

		private static List<string> Run(Map map)
		{
			List<string> lines = new List<string>();
			OutputStream output = new OutputStream();
			output.LineWritten += (s, e) => lines.Add(e.Text);
			Assert.True(map.Execute(output), map.ErrorDescription);
			return lines;
		}

		private static string Rows(string table)
		{
			// id and name are joined with no separator and rows with a space, giving "1a 2b". An
			// empty table gives NULL, which Convert.ToString turns into "".
			return Scalar("SELECT GROUP_CONCAT(id, name ORDER BY id SEPARATOR ' ') FROM " + table);
		}

		private static string Scalar(string sql, params object[] values)
		{
			using (MySqlConnection cn = new MySqlConnection(Connection))
			{
				cn.Open();
				MySqlCommand command = new MySqlCommand(sql, cn);
				// Parameters are named ?p0, ?p1 and so on, in the order of the values passed.
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("?p" + i, values[i]);
				return Convert.ToString(command.ExecuteScalar());
			}
		}

		private static void Sql(string sql, params object[] values)
		{
			Scalar(sql, values);
		}

		private static void Connect(WizardDialog w, string password)
		{
			((TextBox)TestHome.Field(w, "txtServer")).Text = "127.0.0.1";
			((TextBox)TestHome.Field(w, "txtUsername")).Text = "dataslave";
			((TextBox)TestHome.Field(w, "txtPassword")).Text = password;
		}

	}
}

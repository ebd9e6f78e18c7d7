// The program's names for outside classes that are replaced here by the stand-ins in stubs/.
global using SqlConnection = Stubs.SqlClient.SqlConnection;
global using SqlCommand = Stubs.SqlClient.SqlCommand;
global using SqlDataReader = Stubs.SqlClient.SqlDataReader;
global using SqlTransaction = Stubs.SqlClient.SqlTransaction;
global using OleDbConnection = Stubs.OleDb.OleDbConnection;
global using OleDbCommand = Stubs.OleDb.OleDbCommand;
global using OleDbDataReader = Stubs.OleDb.OleDbDataReader;
global using OleDbSchemaGuid = Stubs.OleDb.OleDbSchemaGuid;

// The program's names for outside classes that are replaced here by the stand-ins in stubs/.
global using SqlConnection = Stubs.SqlClient.SqlConnection;
global using SqlCommand = Stubs.SqlClient.SqlCommand;
global using SqlDataReader = Stubs.SqlClient.SqlDataReader;
global using SqlTransaction = Stubs.SqlClient.SqlTransaction;
global using SqlParameter = Stubs.SqlClient.SqlParameter;
global using SqlParameterCollection = Stubs.SqlClient.SqlParameterCollection;
global using SqlDataAdapter = Stubs.SqlClient.SqlDataAdapter;
global using SqlException = Stubs.SqlClient.SqlException;
global using OleDbConnection = Stubs.OleDb.OleDbConnection;
global using OleDbCommand = Stubs.OleDb.OleDbCommand;
global using OleDbDataReader = Stubs.OleDb.OleDbDataReader;
global using OleDbSchemaGuid = Stubs.OleDb.OleDbSchemaGuid;
global using OleDbParameter = Stubs.OleDb.OleDbParameter;
global using OleDbDataAdapter = Stubs.OleDb.OleDbDataAdapter;

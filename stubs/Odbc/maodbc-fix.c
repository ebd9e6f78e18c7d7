/* Stands in front of the MariaDB ODBC driver (odbc-mariadb 3.1) for the DSN setup.sh makes. That driver crashes when
   it fetches into a column bound with no data buffer but with a length/indicator buffer (ODBC's way to unbind the data
   and keep the indicator), which is how Mono's OdbcDataReader leaves a column when it looks up a result's keys (a
   SELECT without the table's primary key, or a table with unique indexes but none). Such a binding is made a plain
   unbind here; every other call goes straight to the driver, which this library loads as its dependency. */
#include <dlfcn.h>

typedef short (*BindCol)(void *statement, unsigned short column, short type, void *value, long length, long *indicator);

short SQLBindCol(void *statement, unsigned short column, short type, void *value, long length, long *indicator)
{
	static BindCol driver;
	if (!driver)
		driver = (BindCol)dlsym(RTLD_NEXT, "SQLBindCol");
	return driver(statement, column, type, value, length, value ? indicator : 0);
}

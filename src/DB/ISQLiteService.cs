/*
 * Contract for opening a SQLite connection and reading a size for a named database.
 */
using SQLite;

namespace ralvoria.DB
{
    public interface ISQLiteService
    {
        SQLiteConnection GetConnection(string databaseName);
        long GetSize(string databaseName);
    }
}

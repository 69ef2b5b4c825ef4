// Stand-in for SQLite.Net-PCL: that old package is not served here; its connection hands everything on to sqlite-net-pcl (a real SQLite database).
namespace SQLite.Net
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath) : base(databasePath)
        {
        }
    }
}

using System.Data;
using System.Data.Common;

namespace LANVONEX
{
    /// <summary>
    /// The SQL connection of a YData_Sql: runs SQL text as given, opening the connection when it is
    /// closed.
    /// </summary>
    public class 连接
    {
        public 连接(DbConnection connection)
        {
            Connection = connection;
        }

        public DbConnection Connection { get; }

        public int ExecuteNonQuery(string sql)
        {
            using (DbCommand command = Command(sql))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row, or null when there is none.
        /// </summary>
        public object Scalar(string sql)
        {
            using (DbCommand command = Command(sql))
            {
                return command.ExecuteScalar();
            }
        }

        DbCommand Command(string sql)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbCommand command = Connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }
    }
}

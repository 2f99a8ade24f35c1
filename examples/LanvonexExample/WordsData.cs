/*
 * Connects the program's word table to MariaDB by filling in the hooks of YData_Sql. The
 * connection is built from the five settings, then the database and the Word table are created if
 * absent, and every named table is read with SELECT * into DataSets. For a changed row it returns
 * INSERT, UPDATE or DELETE text that names the non-key columns in table order and formats values
 * with GetValueString. It talks to the server only through SqlConnect, which MakeConnection sets
 * before it calls the base method.
 */
using System;
using System.Data;
using System.Linq;
using LANVONEX;
using MySqlConnector;

namespace LanvonexExample
{
    /// <summary>
    /// Keeps the table Word (text, pinyin, learned) in the MariaDB database &lt;prefix&gt;_Example.
    /// </summary>
    public class WordsData : YData_Sql
    {
        public WordsData(string ip, string port, string user, string password, string prefix) : base(ip, port, user, password, prefix)
        {
        }

        public override string Tables { get { return "Word"; } }
        public override string DataName { get { return "Example"; } }

        protected override void MakeConnection(string DbServer_IP, string DbServer_Port, string DbServer_User, string DbServer_Password, string DBServer_DBName)
        {
            var builder = new MySqlConnectionStringBuilder
            {
                Server = DbServer_IP,
                Port = uint.Parse(DbServer_Port),
                UserID = DbServer_User,
                Password = DbServer_Password,
                Database = DBServer_DBName
            };
            SqlConnect = new 连接(new MySqlConnection(builder.ConnectionString));
            base.MakeConnection(DbServer_IP, DbServer_Port, DbServer_User, DbServer_Password, DBServer_DBName);
        }

        protected override void YData_Sql_CheckDatabase()
        {
            SqlConnect.ExecuteNonQuery($"CREATE DATABASE IF NOT EXISTS `{DatabaseName}`");
            // ChangeDatabase needs an open connection; the statement above ran through 连接, which
            // opens a closed connection first, so the order of these two lines matters. After the
            // switch, the unqualified table name below lands in this database.
            SqlConnect.Connection.ChangeDatabase(DatabaseName);
            // IF NOT EXISTS leaves an existing table and its rows as they are; the column names
            // are the ones that EnsureFullTable adds and Program reads.
            SqlConnect.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS `Word` (`Word_YDataID` INT AUTO_INCREMENT PRIMARY KEY, `Text` VARCHAR(20), `Pinyin` VARCHAR(50), `Learned` BOOL)");
        }

        /// <summary>
        /// Rows are read as plain values: the id column keeps no key or auto-increment of its own,
        /// since new rows carry id 0 until the database gives them one.
        /// </summary>
        protected override void YData_Sql_LoadTablesFromSql(string[] TableNames)
        {
            foreach (string name in TableNames)
            {
                // An existing DataTable is reused, so rows already in it are kept and the rows
                // read here are added after them.
                DataTable table = DataSets.Tables.Contains(name) ? DataSets.Tables[name] : DataSets.Tables.Add(name);
                using (var command = SqlConnect.Connection.CreateCommand())
                {
                    command.CommandText = $"SELECT * FROM `{name}`";
                    using (var reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // A column is added only when missing and takes the reader's CLR type;
                            // a column that is already there keeps its own type.
                            if (!table.Columns.Contains(reader.GetName(i)))
                                table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                        }
                        // One buffer serves every row: Rows.Add copies the values into the new
                        // row, so the next GetValues cannot change rows already added.
                        var values = new object[reader.FieldCount];
                        while (reader.Read())
                        {
                            reader.GetValues(values);
                            table.Rows.Add(values);
                        }
                    }
                }
                // Marks the rows just read as Unchanged, so they do not count as Added rows
                // waiting to be written.
                table.AcceptChanges();
            }
        }

        protected override void EnsureFullTable(string tableName)
        {
            base.EnsureFullTable(tableName);
            EnsureTableColumn(tableName, "Text", typeof(string));
            EnsureTableColumn(tableName, "Pinyin", typeof(string));
            EnsureTableColumn(tableName, "Learned", typeof(bool));
        }

        protected override string GenerateInsertSql(string tableName, string primaryKey, DataRow row)
        {
            var columns = Columns(row, primaryKey);
            // For a Word row this gives INSERT INTO `Word` (`Text`,`Pinyin`,`Learned`) VALUES (…);
            // SELECT LAST_INSERT_ID(). The second statement returns the AUTO_INCREMENT id that the
            // server gave the insert on the same connection.
            return $"INSERT INTO `{tableName}` ({string.Join(",", columns.Select(c => $"`{c.ColumnName}`"))}) " +
                $"VALUES ({string.Join(",", columns.Select(c => GetValueString(row[c])))}); SELECT LAST_INSERT_ID()";
        }

        protected override string GenerateUpdateSql(string tableName, string primaryKey, DataRow row)
        {
            // Every non-key column is written, changed or not, and the row is found by its key
            // value alone.
            return $"UPDATE `{tableName}` SET {string.Join(",", Columns(row, primaryKey).Select(c => $"`{c.ColumnName}`={GetValueString(row[c])}"))} " +
                $"WHERE `{primaryKey}`={GetValueString(row[primaryKey])}";
        }

        protected override string GenerateDeleteSql(string tableName, string primaryKey, DataRow row)
        {
            return $"DELETE FROM `{tableName}` WHERE `{primaryKey}`={GetValueString(row[primaryKey])}";
        }

        static DataColumn[] Columns(DataRow row, string primaryKey)
        {
            // Drops the key column by an ordinal, case-sensitive name match and keeps the order of
            // the remaining columns.
            return row.Table.Columns.Cast<DataColumn>().Where(c => c.ColumnName != primaryKey).ToArray();
        }
    }
}

/*
 * Unit and integration tests for the LANVONEX library and the WordsData example built on it. The
 * Logger test writes into a new temp folder and collects fallback notices through a callback
 * rather than reading output. The YData tests use the nested TwoTables subclass to check table
 * lookup by index and name, and how EnsureTableColumn treats an existing column. The SQL tests
 * need a MySQL-compatible server on the local machine. Each one works in a database of its own
 * through the nested Database helper, reads rows back over a separate connection, and drops that
 * database on dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using LANVONEX;
using LanvonexExample;
using MySqlConnector;
using Xunit;

namespace Tests
{
    public class LanvonexTests
    {
        [Fact]
        public void LoggerAppendsTimestampedLinesAndFallsBackWithAMessage()
        {
            // A new temp subdirectory for each run means app.log starts absent, so exactly the two
            // lines logged here are expected.
            string folder = Directory.CreateTempSubdirectory().FullName;
            var messages = new List<string>();
            var logger = new Logger(folder, "app.log", messages.Add);
            logger.Log("一");
            logger.Log("二");
            // The callback receives only fallback notices, and a valid folder with a file name
            // produces none.
            Assert.Empty(messages);
            string[] lines = File.ReadAllLines(Path.Combine(folder, "app.log"));
            Assert.Equal(2, lines.Length);
            // Each line is a local timestamp, a colon, then the message as given; matching the
            // second message on lines[1] also shows that lines are appended in call order.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:二$", lines[1]);

            // A folder that does not exist and an empty file name both fall back: the name becomes
            // Log.txt and the path the current directory. Both notices arrive as one callback
            // joined by \r\n, not as two.
            var fallback = new Logger(Path.Combine(folder, "无"), "", messages.Add);
            Assert.Equal("Log.txt", fallback.FileName);
            Assert.Equal(Environment.CurrentDirectory, fallback.Path);
            Assert.Equal("未指定日志文件名，使用默认文件名Log.txt\r\n未找到指定的日志路径，使用默认路径:" + Environment.CurrentDirectory, messages.Single());
            // With the two extra flags the same fallbacks add no notice, since the count stays at
            // the one entry from before.
            new Logger("", "", messages.Add, false, true);
            Assert.Single(messages);
        }

        /// <summary>
        /// Declares two tables through the comma-separated Tables string and counts how often
        /// AddTableAfter is raised.
        /// </summary>
        class TwoTables : YData
        {
            public int TablesAdded;

            public TwoTables()
            {
                // The handler takes the table by ref to match the event's delegate, and only
                // counts the calls.
                AddTableAfter += (string name, ref DataTable table) => TablesAdded++;
            }

            public override string Tables { get { return "Word,Lesson"; } }

            /// <summary>
            /// Gives the test a way to run EnsureTableColumn on the Word table.
            /// </summary>
            public void Ensure(string column, Type type)
            {
                EnsureTableColumn("Word", column, type);
            }
        }

        [Fact]
        public void YDataMakesItsTablesAndRecreatesOnlyColumnsOfAnotherType()
        {
            var data = new TwoTables();
            // Tables are indexed in the order Tables lists them, so 1 is Lesson. An index or name
            // outside that list gives null instead of throwing.
            Assert.Equal("Lesson", data[1].TableName);
            Assert.Same(data[0], data["Word"]);
            Assert.Null(data[2]);
            Assert.Null(data["Unit"]);
            data.LoadConfiguration(true);
            // The count is taken after both construction and LoadConfiguration(true), so it covers
            // every table build of the two tables up to here.
            Assert.Equal(4, data.TablesAdded);

            data.Ensure("Count", typeof(int));
            data["Word"].Rows.Add(5);
            // int? is treated as matching an int column, so the column and the stored 5 both
            // survive.
            data.Ensure("Count", typeof(int?));
            Assert.Equal(5, data["Word"].Rows[0]["Count"]);
            // A truly different type replaces the column: its DataType becomes string and the
            // existing row loses its value to DBNull.
            data.Ensure("Count", typeof(string));
            Assert.Equal(typeof(string), data["Word"].Columns["Count"].DataType);
            Assert.Equal(DBNull.Value, data["Word"].Rows[0]["Count"]);
        }

        [Fact]
        public void YMediumStringsCompareByContentAndEditInPlace()
        {
            var text = new YLongString("天地人");
            // YLongString compares with == and != by its characters, not by reference, and
            // comparing with null gives false instead of throwing.
            Assert.True(text == new YLongString("天地人"));
            Assert.False(text == null);
            // The indexer writes in place, so text changes and no longer equals a fresh 天地人.
            text[1] = '上';
            Assert.Equal("天上人", text.ToString());
            Assert.True(text != new YLongString("天地人"));
            Assert.True(text.Contains("上") && text.StartsWith("天") && text.EndsWith("人"));
            // Substring follows string's rules: one argument takes the rest from that index, two
            // take a start and a length.
            Assert.Equal("上人", text.Substring(1));
            Assert.Equal("上", text.Substring(1, 1));
        }

        /// <summary>
        /// The example's words table on the MariaDB server of this machine, in a database of its own.
        /// </summary>
        sealed class Database : IDisposable
        {
            /// <summary>
            /// Eight hex characters of a new GUID name the database {Prefix}_Example, so separate
            /// runs never share tables.
            /// </summary>
            public readonly string Prefix = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            /// <summary>
            /// This connection is only for checking and dropping. It is built from the same host,
            /// port and user that Open passes to WordsData.
            /// </summary>
            readonly MySqlConnection connection = new MySqlConnection("Server=127.0.0.1;Port=3306;User ID=lanvonex;Password=lanvonex");

            public WordsData Open()
            {
                // Each call builds a new WordsData over the same prefix, which lets a test reload
                // rows that an earlier instance wrote.
                return new WordsData("127.0.0.1", "3306", "lanvonex", "lanvonex", Prefix);
            }

            public List<object[]> Rows()
            {
                // Ordering by id keeps Single() and index-based checks stable. The connection is
                // opened on first use and then reused.
                using var command = new MySqlCommand($"SELECT Word_YDataID, Text, Pinyin, Learned FROM `{Prefix}_Example`.Word ORDER BY Word_YDataID", connection);
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                using var reader = command.ExecuteReader();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var values = new object[4];
                    // GetValues fills the four values in SELECT order: id, Text, Pinyin, Learned.
                    reader.GetValues(values);
                    rows.Add(values);
                }
                return rows;
            }

            public void Dispose()
            {
                // The command runs on the connection that Rows opened, so Rows must have been
                // called before Dispose. IF EXISTS lets the drop pass even if the database was
                // never created.
                using var command = new MySqlCommand($"DROP DATABASE IF EXISTS `{Prefix}_Example`", connection);
                command.ExecuteNonQuery();
                connection.Dispose();
            }
        }

        [Fact]
        public void YDataSqlSendsInsertUpdateAndDeleteOnAcceptChanges()
        {
            using var db = new Database();
            DataTable words = db.Open()["Word"];
            // The id is passed as null so the server assigns it, and nothing reaches the server
            // until AcceptChanges.
            DataRow tian = words.Rows.Add(null, "天", "tiān", false);
            Assert.Empty(db.Rows());
            // AcceptChanges sends the INSERT and writes the generated id back into the row.
            words.AcceptChanges();
            int id = (int)tian["Word_YDataID"];
            Assert.True(id > 0);
            Assert.Equal(new object[] { id, "天", "tiān", false }, db.Rows().Single());

            // A value containing an apostrophe checks that the UPDATE carries quoted text intact.
            tian["Pinyin"] = "O'Neil";
            tian["Learned"] = true;
            words.AcceptChanges();
            Assert.Equal(new object[] { id, "天", "O'Neil", true }, db.Rows().Single());
            // Setting DBNull must store SQL NULL, which reads back as DBNull.
            tian["Pinyin"] = DBNull.Value;
            words.AcceptChanges();
            Assert.Equal(DBNull.Value, db.Rows().Single()[2]);

            // A second WordsData loads the row already on the server, so the table's contents come
            // from the server when it is opened.
            DataTable again = db.Open()["Word"];
            Assert.Equal(id, again.Rows[0]["Word_YDataID"]);
            // A rejected delete of an edited row reaches the server neither now nor on a commit.
            again.Rows[0]["Learned"] = false;
            again.Rows[0].Delete();
            again.RejectChanges();
            again.AcceptChanges();
            Assert.Single(db.Rows());
            // Delete alone sends nothing; the DELETE goes out only on the next AcceptChanges.
            again.Rows[0].Delete();
            Assert.Single(db.Rows());
            again.AcceptChanges();
            Assert.Empty(db.Rows());
        }

        [Fact]
        public void YDataSqlInsertsOnlyRowsWithoutAnId()
        {
            using var db = new Database();
            DataTable words = db.Open()["Word"];
            // A row added with an id (42) counts as already stored, so AcceptChanges sends no
            // INSERT for it.
            words.Rows.Add(42, "地", "dì", false);
            words.AcceptChanges();
            Assert.DoesNotContain(db.Rows(), r => (string)r[1] == "地");
        }
    }
}

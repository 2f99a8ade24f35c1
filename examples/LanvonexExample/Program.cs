// Keeps a small table of words in MariaDB through LANVONEX's YData_Sql.
// Arguments: server, port, user, password (default 127.0.0.1 3306 lanvonex lanvonex).
using System;
using System.Data;
using LANVONEX;
using LanvonexExample;

// Four arguments are taken as given; any other count, three or five as well, falls back to all of
// the defaults.
string[] settings = args.Length == 4 ? args : new[] { "127.0.0.1", "3306", "lanvonex", "lanvonex" };
new Logger(Environment.CurrentDirectory, "example.log", Console.WriteLine, true);

var data = new WordsData(settings[0], settings[1], settings[2], settings[3], "lanvonex");
DataTable words = data["Word"];
Logger.Instance.Log($"{data.DatabaseName}: {words.Rows.Count} rows");

// Values go by position in the column order read from the table: id, Text, Pinyin, Learned. The
// null leaves the id column at its default.
DataRow tian = words.Rows.Add(null, "天", "tiān", false);
DataRow di = words.Rows.Add(null, "地", "dì", false);
words.AcceptChanges();
Logger.Instance.Log($"inserted {tian["Word_YDataID"]} and {di["Word_YDataID"]}");

tian["Learned"] = true;
words.AcceptChanges();
di.Delete();
words.AcceptChanges();

// Reads the table through a new WordsData instead of the one edited above.
foreach (DataRow row in new WordsData(settings[0], settings[1], settings[2], settings[3], "lanvonex")["Word"].Rows)
{
    Console.WriteLine($"{row["Word_YDataID"]} {row["Text"]} {row["Pinyin"]} learned={row["Learned"]}");
}

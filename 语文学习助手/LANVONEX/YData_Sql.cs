/*
 * Turns edits on the YData tables into SQL statements that are handed to SqlConnect when rows are
 * committed. The constructor stores the server details, subscribes its handlers to the base events
 * and calls MakeConnection. Each table then gets RowChanged and RowDeleting handlers, plus an int
 * id column named by DB_InnerID. RowChangeRecord holds each row's pending work between an edit and
 * AcceptChanges. The statement builders, database check and table loading are virtual and empty or
 * return empty text here, so subclasses supply the actual SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LANVONEX
{
    public abstract class YData_Sql : YData
    {

        /// <summary>
        /// 构造yData_Sql必须提供数据库的基本验证信息和数据表前缀
        /// </summary>
        public YData_Sql(string DbServer_IP, string DbServer_Port, string DbServer_User, string DbServer_Password, string DBServer_Prefix) : base()
        {
            this.ConnectionReady = false;
            // Subscribing comes before MakeConnection, so any load it triggers through DataSets
            // already attaches the row handlers.
            this.AddColumnAfter += YData_Sql_AddColumnAfter;
            this.UpdateColumnAfter += YData_Sql_UpdateColumnAfter;
            this.AddTableAfter += YData_Sql_AddTableAfter;
            DBPrefix = DBServer_Prefix;
            IP = DbServer_IP;
            Port = DbServer_Port;
            User = DbServer_User;
            Pass = DbServer_Password;
            // MakeConnection is virtual and called from this constructor, so an override runs
            // before the derived constructor's body; the database name passed is empty.
            MakeConnection(DbServer_IP, DbServer_Port, DbServer_User, DbServer_Password, "");
        }
        /// <summary>
        /// Keyed by row: "Add" marks a new row awaiting insert, "Change" a row awaiting update, and
        /// any other value is a delete statement to run as is.
        /// </summary>
        private Dictionary<DataRow, string> RowChangeRecord = new Dictionary<DataRow, string>();

        /// <summary>
        /// Attaches the row handlers to the table just ensured; a null table is skipped.
        /// </summary>
        protected virtual void YData_Sql_AddTableAfter(string tableName, ref DataTable table)
        {
            try
            {
                if (table != null)
                {
                    table.RowChanged += Table_RowChanged;
                    table.RowDeleting += Table_RowDeleting;
                }
            }
            catch (Exception e)
            {
                try
                {
                    Logger.Instance.Log(e.Message + ":" + e.StackTrace);
                }
                catch { }
            }
        }
        /// <summary>
        /// This runs before the row is removed, while its column values can still be read, so the
        /// delete statement is built here rather than at commit.
        /// </summary>
        void Table_RowDeleting(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                string TableName = e.Row.Table.TableName;
                string PrimaryKey = DB_InnerID(TableName);
                // The state read here is the state before the delete. An unchanged or modified
                // row has its delete SQL held until AcceptChanges detaches it.
                switch (e.Row.RowState)
                {
                    case DataRowState.Unchanged:
                        string val = GenerateDeleteSql(TableName, PrimaryKey, e.Row);
                        if (!RowChangeRecord.ContainsKey(e.Row))
                        {
                            RowChangeRecord.Add(e.Row, val);
                        }
                        else if (RowChangeRecord[e.Row] != val)
                        {
                            RowChangeRecord[e.Row] = val;
                        }
                        break;
                    case DataRowState.Modified:
                        string valm = GenerateDeleteSql(TableName, PrimaryKey, e.Row);
                        // The delete SQL takes the place of the row's pending "Change" entry.
                        RowChangeRecord[e.Row] = valm;
                        break;
                    case DataRowState.Deleted:
                        工.转.ToInt(e.Row[PrimaryKey]);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.Instance.Log(ex.Message + ":" + ex.StackTrace);
                }
                catch { }
            }
        }
        /// <summary>
        /// Sends pending work on Commit, drops it on Rollback, and records new rows on Add; other
        /// actions are ignored.
        /// </summary>
        void Table_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                string TableName = e.Row.Table.TableName;
                string PrimaryKey = DB_InnerID(TableName);
                string val = "";
                switch (e.Action)
                {
                    case DataRowAction.Commit:
                        // A deleted row becomes Detached on AcceptChanges; its stored delete
                        // statement is sent and the entry removed.
                        if (e.Row.RowState == DataRowState.Detached && RowChangeRecord.ContainsKey(e.Row))
                        {
                            val = RowChangeRecord[e.Row];
                            if (SqlConnect != null) SqlConnect.ExecuteNonQuery(val);
                            RowChangeRecord.Remove(e.Row);
                        }
                        if (e.Row.RowState == DataRowState.Unchanged)
                        {
                            if (RowChangeRecord.ContainsKey(e.Row))
                            {
                                string pendingWork = RowChangeRecord[e.Row];
                                switch (pendingWork)
                                {
                                    case "Add":
                                        // Inserts only when 工.转.ToInt of the id gives zero. The
                                        // value returned by SqlConnect.Scalar becomes the row's
                                        // id, so a returned 17 is written into T_YDataID for table
                                        // T. A non-zero id sends nothing.
                                        int id = 工.转.ToInt(e.Row[PrimaryKey]);
                                        if (id == 0)
                                        {
                                            val = GenerateInsertSql(TableName, PrimaryKey, e.Row);
                                            if (SqlConnect != null)
                                            {
                                                int res = 工.转.ToInt(SqlConnect.Scalar(val));
                                                e.Row[PrimaryKey] = res;
                                            }
                                        }
                                        break;
                                    case "Change":
                                        val = GenerateUpdateSql(TableName, PrimaryKey, e.Row);
                                        if (SqlConnect != null) SqlConnect.ExecuteNonQuery(val);
                                        break;
                                    default:
                                        val = pendingWork;
                                        if (SqlConnect != null) SqlConnect.ExecuteNonQuery(val);
                                        break;
                                }
                                // The entry is removed whether or not SqlConnect was set, so
                                // without a connection the pending work is dropped.
                                RowChangeRecord.Remove(e.Row);
                            }
                            else
                            {
                                // A committed row with no entry is sent as an update.
                                val = GenerateUpdateSql(TableName, PrimaryKey, e.Row);
                                if (SqlConnect != null) SqlConnect.ExecuteNonQuery(val);
                            }
                        }
                        break;
                    case DataRowAction.Rollback:
                        // Rejected changes send nothing, now or on a later commit.
                        RowChangeRecord.Remove(e.Row);
                        break;
                    case DataRowAction.Add:
                        switch (e.Row.RowState)
                        {
                            case DataRowState.Added:
                                // Only a row added with a zero id gets the "Add" marker. A row
                                // added with its id already set gets no entry, so its commit goes
                                // through the update branch above.
                                int id = 工.转.ToInt(e.Row[PrimaryKey]);
                                if (id == 0)
                                {
                                    if (!RowChangeRecord.ContainsKey(e.Row))
                                    {
                                        RowChangeRecord.Add(e.Row, "Add");
                                    }
                                    else if (RowChangeRecord[e.Row] != "Add")
                                    {
                                        RowChangeRecord[e.Row] = "Add";
                                    }
                                }
                                break;
                            case DataRowState.Modified:
                                if (!RowChangeRecord.ContainsKey(e.Row))
                                {
                                    RowChangeRecord.Add(e.Row, "Change");
                                }
                                else if (RowChangeRecord[e.Row] != "Change")
                                {
                                    RowChangeRecord[e.Row] = "Change";
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.Instance.Log(ex.Message + ":" + ex.StackTrace);
                }
                catch { }
            }
        }
        /// <summary>
        /// The three builders return empty text here; subclasses override them to produce the SQL
        /// that the commit and delete handlers send.
        /// </summary>
        protected virtual string GenerateUpdateSql(string tableName, string primaryKey, DataRow row) { return ""; }
        protected virtual string GenerateDeleteSql(string tableName, string primaryKey, DataRow row) { return ""; }
        protected virtual string GenerateInsertSql(string tableName, string primaryKey, DataRow row) { return ""; }
        protected virtual void YData_Sql_UpdateColumnAfter(string tableName, string ColumnName, Type dataType) { }
        protected virtual void YData_Sql_AddColumnAfter(string tableName, string ColumnName, Type dataType) { }

        protected virtual void YData_Sql_CheckDatabase()
        {
        }
        protected virtual void YData_Sql_LoadTablesFromSql(string[] TableNames)
        {
        }
        /// <summary>
        /// The database check runs only when Reload is false, and table loading runs before the
        /// base load. On a reload, base.LoadConfiguration(true) clears the set, and its next read
        /// calls this override again with Reload false. So the check still runs, and
        /// LoadTablesFromSql runs twice, once before the clear and once after.
        /// </summary>
        public override void LoadConfiguration(bool Reload = false)
        {
            try//-尝试检查数据库
            {
                if (!Reload)
                {
                    YData_Sql_CheckDatabase();
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log("YData_Sql_CheckDatabase:" + e.Message + ":" + e.StackTrace);
            }
            try//-尝试读取数据
            {
                string[] tableNames = Tables.Split(',');
                YData_Sql_LoadTablesFromSql(tableNames);
            }
            catch (Exception e)
            {
                Logger.Instance.Log("YData_Sql_LoadTablesFromSql:" + e.Message + ":" + e.StackTrace);
            }
            base.LoadConfiguration(Reload);
        }

        /// <summary>
        /// For table "T" the id column is "T_YDataID".
        /// </summary>
        protected virtual string DB_InnerID(string tableName)
        {
            return tableName + "_YDataID";
        }
        /// <summary>
        /// The prefix "app" with the default DataName gives "app_Data".
        /// </summary>
        public string DatabaseName { get { return DBPrefix + "_" + DataName; } }
        /// <summary>
        /// Adds the int id column that the statement builders receive as primaryKey, then runs the
        /// base hook.
        /// </summary>
        protected override void EnsureFullTable(string tableName)
        {
            if (!DataSets.Tables[tableName].Columns.Contains(DB_InnerID(tableName)))
            {
                DataSets.Tables[tableName].Columns.Add(DB_InnerID(tableName), typeof(int));
            }
            base.EnsureFullTable(tableName);
        }
        /// <summary>
        /// Set false in the constructor before MakeConnection; the default MakeConnection sets it
        /// true.
        /// </summary>
        public bool ConnectionReady { get; set; }
        protected string IP { get; private set; }
        protected string Port { get; private set; }
        protected string User { get; private set; }
        protected string Pass { get; private set; }
        protected string DBPrefix { get; private set; }

        public virtual 连接 SqlConnect { get; protected set; }

        protected virtual void MakeConnection(string DbServer_IP, string DbServer_Port, string DbServer_User, string DbServer_Password, string DBServer_DBName)
        {
            ConnectionReady = true;
        }
        /// <summary>
        /// Formats a value as SQL literal text. Null or DBNull gives NULL, and strings and
        /// DateTimes are quoted with inner quotes doubled, so it's becomes 'it''s'. Bools give 1 or
        /// 0, and other values use ToString; DateTime text follows the current culture.
        /// </summary>
        protected virtual string GetValueString(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            Type t = value.GetType();
            if (t == typeof(string) || t == typeof(DateTime))
            {
                return string.Format("'{0}'", value.ToString().Replace("'", "''"));
            }
            else if (t == typeof(bool))
            {
                return (bool)value ? "1" : "0";
            }
            return value.ToString() ?? "";
        }
    }
}

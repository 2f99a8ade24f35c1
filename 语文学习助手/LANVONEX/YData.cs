/*
 * Keeps a DataSet of tables named by the comma-separated Tables string, and lets subclasses react
 * as tables and columns are set up. The DataSets property builds the set lazily and fills it by
 * calling LoadConfiguration. That method adds each missing table, runs the AddTableAfter handlers,
 * then calls the overridable EnsureFullTable. Handlers join through three protected events, each
 * stored as dictionary keys so one delegate is kept at most once. Errors during loading and in
 * handlers are logged through Logger.Instance instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LANVONEX
{
    /// <summary>
    /// 有子就有数据，当然也有父
    /// </summary>
    public abstract class YData
    {
        protected delegate void AddTableAfterEvent(string tableName, ref DataTable table);
        protected delegate void ColumnEnsureEvent(string tableName, string ColumnName, Type dataType);
        protected DataSet _dataSets;
        /// <summary>
        /// Handler sets: only the keys are used, and the int values are always 0.
        /// </summary>
        private Dictionary<ColumnEnsureEvent, int> addColumnAfterHandlers = new Dictionary<ColumnEnsureEvent, int>();
        private Dictionary<ColumnEnsureEvent, int> updateColumnAfterHandlers = new Dictionary<ColumnEnsureEvent, int>();
        private Dictionary<AddTableAfterEvent, int> addTableAfterHandlers = new Dictionary<AddTableAfterEvent, int>();
        /// <summary>
        /// Any exception stops the loop, so tables after the failing one are not added in this
        /// pass; it is logged, not rethrown.
        /// </summary>
        public virtual void LoadConfiguration(bool Reload = false)
        {
            try
            {
                // The setter only clears the cache. The first DataSets read below rebuilds the set
                // and runs a nested LoadConfiguration() without Reload, so every table already
                // exists when this loop reaches it.
                if (Reload)
                {
                    DataSets = new DataSet();
                }

                try
                {
                    // Names are used exactly as split, spaces included: "A, B" gives the tables
                    // "A" and " B".
                    string[] tablenames = Tables.Split(',');
                    foreach (string tablename in tablenames)
                    {
                        if (!DataSets.Tables.Contains(tablename))
                        {
                            DataSets.Tables.Add(tablename);
                        }
                        DataTable table = DataSets.Tables[tablename];
                        // AddTableAfter handlers run on every load, including for a table that
                        // already existed. On a Reload the nested load has already run them.
                        if (!Reload)
                        {
                            foreach (AddTableAfterEvent handler in addTableAfterHandlers.Keys)
                            {
                                handler.Invoke(tablename, ref table);
                            }
                        }
                        EnsureFullTable(tablename);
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
        /// Called for each table after it exists and its AddTableAfter handlers have run; does
        /// nothing here.
        /// </summary>
        protected virtual void EnsureFullTable(string tableName)
        {
        }
        /// <summary>
        /// The table must already be in DataSets. If an existing column fails the 工.源头一致吗 check
        /// against dataType, it is dropped with its values and added again with the new type, and
        /// the UpdateColumnAfter handlers run. Otherwise the AddColumnAfter handlers run, even when
        /// the column was already there with a matching type.
        /// </summary>
        protected void EnsureTableColumn(string tableName, string ColumnName, Type dataType)
        {
            bool Remove = false;
            if (DataSets.Tables[tableName].Columns.Contains(ColumnName) &&
                    !工.源头一致吗(DataSets.Tables[tableName].Columns[ColumnName].DataType, dataType))//存在列，且类型不一致
            {
                DataSets.Tables[tableName].Columns.Remove(ColumnName);
                Remove = true;
            }
            if (!DataSets.Tables[tableName].Columns.Contains(ColumnName))
            {
                DataSets.Tables[tableName].Columns.Add(ColumnName, dataType); //如不存在则创建
            }
            // The column changes above sit outside this try, so their exceptions reach the caller;
            // each failing handler is logged and the next one still runs.
            try
            {
                if (!Remove)
                {
                    foreach (ColumnEnsureEvent handler in addColumnAfterHandlers.Keys)
                    {
                        try
                        {
                            handler.Invoke(tableName, ColumnName, dataType);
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
                }
                else
                {
                    foreach (ColumnEnsureEvent handler in updateColumnAfterHandlers.Keys)
                    {
                        try
                        {
                            handler.Invoke(tableName, ColumnName, dataType);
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
        /// Adding a delegate that is already present (same method and target) is ignored, as is
        /// removing one that is absent; the other two events work the same way.
        /// </summary>
        protected event ColumnEnsureEvent AddColumnAfter
        {
            add
            {
                if (!addColumnAfterHandlers.ContainsKey(value))
                {
                    addColumnAfterHandlers.Add(value, 0);
                }
            }
            remove
            {
                if (addColumnAfterHandlers.ContainsKey(value))
                {
                    addColumnAfterHandlers.Remove(value);
                }
            }
        }
        protected event ColumnEnsureEvent UpdateColumnAfter
        {
            add
            {
                if (!updateColumnAfterHandlers.ContainsKey(value))
                {
                    updateColumnAfterHandlers.Add(value, 0);
                }
            }
            remove
            {
                if (updateColumnAfterHandlers.ContainsKey(value))
                {
                    updateColumnAfterHandlers.Remove(value);
                }
            }
        }
        protected event AddTableAfterEvent AddTableAfter
        {
            add
            {
                if (!addTableAfterHandlers.ContainsKey(value))
                {
                    addTableAfterHandlers.Add(value, 0);
                }
            }
            remove
            {
                if (addTableAfterHandlers.ContainsKey(value))
                {
                    addTableAfterHandlers.Remove(value);
                }
            }
        }
        /// <summary>
        /// Positions follow the Tables string; an index at or past its count gives an empty name
        /// and so null. With "A,B", [1] is table B and [2] is null.
        /// </summary>
        public DataTable this[int i]
        {
            get
            {
                string[] names = Tables.Split(',');
                string name = string.Empty;
                if (names.Length > i)
                {
                    name = names[i];
                }
                return this[name];
            }
        }
        public DataTable this[string tableName]
        {
            get
            {
                // Reading DataSets here can trigger the first load.
                if (string.IsNullOrEmpty(tableName) || DataSets == null || !DataSets.Tables.Contains(tableName))
                {
                    return null;
                }
                return DataSets.Tables[tableName];
            }
        }
        public virtual string Key { get; set; }
        /// <summary>
        /// Both are virtual defaults; Tables is a comma-separated list of table names.
        /// </summary>
        public virtual string DataName { get { return "Data"; } }
        public virtual string Tables { get { return "DataTable"; } }

        public virtual void SaveConfiguration()
        {
        }
        protected DataSet DataSets
        {
            get
            {
                if (_dataSets == null)
                {
                    // The new set is stored before loading, so the DataSets reads inside
                    // LoadConfiguration see it instead of starting another load.
                    _dataSets = new DataSet();
                    LoadConfiguration();
                }
                return _dataSets;
            }
            // The assigned value is discarded; setting only clears the cache, so the next read
            // builds and loads a fresh set.
            set
            {
                _dataSets = null;
            }
        }

    }
}

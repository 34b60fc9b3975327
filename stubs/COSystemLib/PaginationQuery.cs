// Stand-in for COSystemLib's paged list base (the maker's framework, not in this repository).
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;

namespace COSystemLib {
    public class PaginationQuery {
        // The keys of each list's last query, under its business key.
        static readonly Hashtable KeyBuffer = Hashtable.Synchronized(new Hashtable());

        string BusinessKey, SelectKeySql, SelectDataSql, FromAndJoinSql, OrderSql;
        protected string WhereSql = string.Empty;

        protected void DefineBusinessKey(string BusinessKey) { this.BusinessKey = BusinessKey; }
        protected void DefineSelectKeySql(string SqlCode) { SelectKeySql = SqlCode; }
        protected void DefineSelectDataSql(string SqlCode) { SelectDataSql = SqlCode; }
        protected void DefineFromAndJoinSql(string SqlCode) { FromAndJoinSql = SqlCode; }
        protected void DefineWhereSql(string SqlCode) { WhereSql = SqlCode; }
        protected void DefineOrderSql(string SqlCode) { OrderSql = SqlCode; }

        public virtual void SetWhereSql(string BindCondition) { }

        // BindCondition: name=value pairs joined by '&'; a name with a table alias becomes a condition, others are handed back.
        protected string GetStandardWhereSql(string BindCondition, out Hashtable ExtraConditions) {
            string SqlCode = string.Empty;
            ExtraConditions = new Hashtable();
            foreach (string pair in (BindCondition ?? string.Empty).Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
                string[] nameValue = pair.Split(new char[] { '=' }, 2);
                string name = nameValue[0].Trim(), value = nameValue.Length > 1 ? nameValue[1].Trim() : string.Empty;
                if (name.Contains(".")) {
                    SqlCode += " and " + name + " = '" + value.Replace("'", "''") + "'";
                } else {
                    ExtraConditions[name] = value;
                }
            }
            return SqlCode;
        }

        // Selects the keys, keeps them under the business key, and returns page PageIndex (from 1) of PageSize rows.
        public DataTable GetPageData(int PageIndex, int PageSize) {
            DataTable keys = new DataTable();
            Check(DataSource.Query(SelectKeySql + FromAndJoinSql + WhereSql + " " + OrderSql, null, keys));
            ArrayList keyList = new ArrayList();
            foreach (DataRow row in keys.Rows) {
                keyList.Add(row[0]);
            }
            KeyBuffer[BusinessKey] = keyList;

            string pageKeys = "null";
            for (int i = (PageIndex - 1) * PageSize; i >= 0 && i < keyList.Count && i < PageIndex * PageSize; i++) {
                pageKeys += ",'" + keyList[i].ToString().Replace("'", "''") + "'";
            }
            string keyColumn = Regex.Replace(SelectKeySql, @"^\s*select\s+(distinct\s+)?", "", RegexOptions.IgnoreCase).Trim();
            DataTable page = new DataTable();
            Check(DataSource.Query(SelectDataSql + FromAndJoinSql + "where " + keyColumn + " in (" + pageKeys + ") " + OrderSql, null, page));
            return page;
        }

        static void Check(ReturnCode result) {
            if (result.Code <= 0) {
                throw new Exception(result.Summary);
            }
        }
    }
}

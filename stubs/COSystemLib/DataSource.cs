// Stand-in for COSystemLib's data access (the maker's framework, not in this repository):
// DataSource runs the project's T-SQL on PostgreSQL through COSystemLib.Ado.PgSql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using COSystemLib.Ado;

namespace COSystemLib {
    public class ReturnCode {
        public int Code;
        public string Summary;

        public ReturnCode(int Code, string Summary) {
            this.Code = Code;
            this.Summary = Summary;
        }
    }

    public class ParameterList : Dictionary<string, object> {
        public ParameterList() : base(StringComparer.OrdinalIgnoreCase) { }

        // A copy of paramList (none: empty), for a run that adds its own values.
        public ParameterList(ParameterList paramList) : base(paramList ?? new ParameterList(), StringComparer.OrdinalIgnoreCase) { }

        // Type and Size are not sent: PostgreSQL takes each parameter's type from where it is used.
        public void addParameter(string Name, SqlDbType Type, int Size, object Value) {
            this[Name.TrimStart('@')] = Value;
        }
    }

    public static class DataSource {
        public static ReturnCode Query(string SqlCode, ParameterList paramList, DataTable table) {
            return PgSql.Run(SqlCode, paramList, table);
        }

        public static ReturnCode Execute(string SqlCode, ParameterList paramList) {
            return PgSql.Run(SqlCode, paramList, null);
        }

        // A procedure is kept as its T-SQL body (see PgSql); parameters it declares and the caller leaves out are null.
        public static ReturnCode RunProc(string ProcName, ParameterList paramList, DataTable table) {
            DataTable proc = new DataTable();
            ParameterList procParams = new ParameterList();
            procParams.addParameter("@Name", SqlDbType.VarChar, 128, ProcName);
            ReturnCode result = Query("select Body from COSystem_Procedure where Name = @Name", procParams, proc);
            if (result.Code > 0 && proc.Rows.Count == 0) {
                result = new ReturnCode(-1, "Could not find stored procedure '" + ProcName + "'.");
            }
            if (result.Code <= 0) {
                return result;
            }
            string body = proc.Rows[0][0].ToString();
            procParams = new ParameterList(paramList);
            foreach (Match m in Regex.Matches(body, @"@(\w+)")) {
                if (!procParams.ContainsKey(m.Groups[1].Value)) {
                    procParams[m.Groups[1].Value] = null;
                }
            }
            return PgSql.Run(body, procParams, table);
        }
    }
}

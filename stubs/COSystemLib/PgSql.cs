// Stand-in plumbing for COSystemLib.Ado: hands the project's T-SQL to PostgreSQL (Npgsql), turning the few
// T-SQL forms the project uses into PostgreSQL's. stubs/sqlserver.sql supplies the functions, operator and tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace COSystemLib.Ado {
    public static class PgSql {
        const RegexOptions IM = RegexOptions.IgnoreCase | RegexOptions.Multiline;
        const RegexOptions IS = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        // Runs a T-SQL batch in one transaction; the last statement's rows go into table.
        public static ReturnCode Run(string SqlCode, ParameterList paramList, DataTable table) {
            ParameterList values = new ParameterList(paramList);
            try {
                using (NpgsqlConnection conn = new NpgsqlConnection(Environment.GetEnvironmentVariable("COSYSTEM_DB"))) {
                    conn.Open();
                    using (NpgsqlTransaction tran = conn.BeginTransaction()) {
                        foreach (string statement in Split(SqlCode)) {
                            Run(conn, statement, values, table);
                        }
                        tran.Commit();
                    }
                }
                return new ReturnCode(1, string.Empty);
            } catch (Exception e) {
                return new ReturnCode(-1, e.Message);
            }
        }

        static void Run(NpgsqlConnection conn, string statement, ParameterList values, DataTable table) {
            Match m;
            if (statement.Trim().Length == 0 || Regex.IsMatch(statement, @"^\s*(begin|commit)\s+tran", IS)) {
                return;
            }
            if ((m = Regex.Match(statement, @"^\s*declare\s+@(\w+)", IS)).Success) {
                values[m.Groups[1].Value] = null;
            } else if ((m = Regex.Match(statement, @"^\s*set\s+@(\w+)\s*=(.*)$", IS)).Success) {
                values[m.Groups[1].Value] = Command(conn, "select " + m.Groups[2].Value, values).ExecuteScalar();
            } else if ((m = Regex.Match(statement, @"^\s*create\s+proc(?:edure)?\s+(\w+).*?\bas\b(.*)$", IS)).Success) {
                ParameterList proc = new ParameterList();
                proc["Name"] = m.Groups[1].Value;
                proc["Body"] = m.Groups[2].Value.Trim();
                Command(conn, "insert into COSystem_Procedure (Name, Body) values (@Name, @Body) " +
                              "on conflict (Name) do update set Body = excluded.Body", proc).ExecuteNonQuery();
            } else {
                using (NpgsqlDataReader reader = Command(conn, statement, values).ExecuteReader()) {
                    if (table == null) {
                        return;
                    }
                    table.Reset();
                    for (int i = 0; i < reader.FieldCount; i++) {
                        table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }
                    object[] row = new object[reader.FieldCount];
                    while (reader.Read()) {
                        reader.GetValues(row);
                        table.Rows.Add(row);
                    }
                }
            }
        }

        // Parameters go as untyped text, so PostgreSQL takes each one's type from the column it meets.
        static NpgsqlCommand Command(NpgsqlConnection conn, string statement, ParameterList values) {
            NpgsqlCommand cmd = new NpgsqlCommand(ToPostgres(statement), conn);
            foreach (KeyValuePair<string, object> p in values) {
                object value = p.Value == null || p.Value is DBNull ? DBNull.Value : (object)Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                cmd.Parameters.Add(new NpgsqlParameter(p.Key, NpgsqlDbType.Unknown) { Value = value });
            }
            return cmd;
        }

        // T-SQL batches have no ';': a statement starts a line with one of these words; GO ends a batch.
        static IEnumerable<string> Split(string SqlCode) {
            foreach (string batch in Regex.Split(SqlCode, @"^\s*go\s*$", IM)) {
                string[] statements = Regex.IsMatch(batch, @"^\s*create\s+proc", IS) ? new string[] { batch } :
                    Regex.Split(batch, @"(?=^[ \t]*(?:insert|update|delete|create|declare|set\s+@|begin\s+tran|commit\s+tran)\b)", IM);
                foreach (string statement in statements) {
                    yield return statement;
                }
            }
        }

        // convert(type, x[, 120]) becomes cast(x as type), style 120 through to_char; select top N gets a limit;
        // identity(1,1) becomes an identity column.
        static string ToPostgres(string sql) {
            Match m;
            while ((m = Regex.Match(sql, @"\bconvert\s*\(", RegexOptions.IgnoreCase)).Success) {
                List<string> args = new List<string>();
                int depth = 0, start = m.Index + m.Length, i = start;
                for (; depth >= 0; i++) {
                    depth += sql[i] == '(' ? 1 : sql[i] == ')' ? -1 : 0;
                    if (depth < 0 || (depth == 0 && sql[i] == ',')) {
                        args.Add(sql.Substring(start, i - start).Trim());
                        start = i + 1;
                    }
                }
                string value = args.Count > 2 ? "to_char(" + args[1] + ", 'YYYY-MM-DD HH24:MI:SS')" : args[1];
                sql = sql.Substring(0, m.Index) + "cast(" + value + " as " + args[0] + ")" + sql.Substring(i);
            }
            sql = Regex.Replace(sql, @"\bselect\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", IS);
            return Regex.Replace(sql, @"\bidentity\s*\(\s*\d+\s*,\s*\d+\s*\)", "generated by default as identity", RegexOptions.IgnoreCase);
        }
    }
}

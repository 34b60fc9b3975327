/*
 * Resets the PostgreSQL database before each test by dropping and recreating the public schema,
 * replaying Schema.sql and seeding users 1 (Wang) and 2 (Li). It then installs an HttpContext
 * whose session holds UserID "1", so code that reads HttpContext.Current sees a logged-in user.
 * Run and Query fail the test with DataSource's error summary whenever the returned code is not
 * positive. Parallel runs are turned off because every test shares one database and the static
 * HttpContext.Current.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using COSystemLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MessageLib.Tests {
    // Each test starts on a new copy of Schema.sql, loaded through DataSource as the example does,
    // inside a request whose session holds UserID 1.
    public abstract class Db {
        protected Db() {
            // Each statement sits on its own line because DataSource splits a batch only at lines
            // that begin with a statement keyword. System_UserRight is emptied by its own
            // statement, since it is not removed along with the public schema.
            Run("drop schema public cascade\ncreate schema public\ndelete from System_UserRight");
            Run(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
            // The tests rely on these names: an operator or creator of 1 shows as Wang, 2 as Li,
            // and any other ID shows an empty name.
            Run("insert into System_Users (UserID, UserName) values (1, 'Wang')\ninsert into System_Users (UserID, UserName) values (2, 'Li')");
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["UserID"] = "1";
            // The context is static and replaced in each constructor, so two tests running at once
            // would overwrite each other's session.
            HttpContext.Current = context;
        }

        protected static void Run(string SqlCode) {
            ReturnCode result = DataSource.Execute(SqlCode, null);
            Assert.True(result.Code > 0, result.Summary);
        }

        // The rows' values of the given columns: "a|b,c|d".
        protected static string Join(DataTable table, params string[] columns) {
            // DBNull formats as an empty string, so a missing join gives "2|||Zhao…".
            return string.Join(",", Array.ConvertAll(table.Select(), row => string.Join("|", Array.ConvertAll(columns, c => row[c]))));
        }

        protected static DataTable Query(string SqlCode) {
            DataTable table = new DataTable();
            ReturnCode result = DataSource.Query(SqlCode, null, table);
            Assert.True(result.Code > 0, result.Summary);
            return table;
        }
    }
}

// MessageLib's example. It does the host page's part (a request whose session holds UserID, and Schema.sql loaded),
// then adds a template, sends two messages and reads the sheet named on its command line: Example.exe FOLDER FILENAME.
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using COSystemLib;
using MessageLib;
using MessageLib.MessageTemplate;

class Program {
    static void Main(string[] args) {
        // Builds an in-memory request and response with no real web server, so a session can be
        // attached to it.
        HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        context.Session["UserID"] = "1";
        HttpContext.Current = context;
        // Schema.sql is read from the executable's folder, not the working directory, so it must
        // sit beside Example.exe.
        ReturnCode result = DataSource.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")), null);
        // A Code of zero or below counts as failure and stops the run, with Summary as the
        // message.
        if (result.Code <= 0) {
            throw new Exception(result.Summary);
        }

        new TemplateEdit().AddTemplate("1", "Rent due", "Dear [Name], your rent is due.", "2030-12-31", "1");
        TemplateList templates = new TemplateList("example");
        // Only templates whose TemplateType is 1 are listed.
        templates.SetWhereSql("a.TemplateType=1");
        Print("Templates", templates.GetPageData(1, 20));

        MessageInfo info = new MessageInfo();
        info.SendMessage("13900000001", "Zhang", "Your parcel has arrived.", "", "", 1);
        info.SendMessage("13900000002", "Li", "The water is off tomorrow.", "", "", 1);
        Print("Send log", info.SendMessage(""));
        Print("Send statistics", new MessageStatistics().MessageSendStatistics(""));

        // args[0] is the folder and args[1] the file name; with fewer than two arguments this
        // throws IndexOutOfRangeException, after both messages were already sent.
        Print("Messages from " + args[1], new ProcessMessageFromExcel().ProcessMessage(args[0], args[1]));
    }

    static void Print(string title, DataTable table) {
        Console.WriteLine("== " + title);
        // Each row prints on one line, its column values joined by " | "; an empty table prints
        // only the title.
        foreach (DataRow row in table.Rows) {
            Console.WriteLine(string.Join(" | ", row.ItemArray));
        }
    }
}

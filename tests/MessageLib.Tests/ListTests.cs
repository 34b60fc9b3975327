/*
 * Checks the paged lists for templates, messages and replies, and the bulk-message import from
 * Excel sheets. Rows are inserted into the fresh schema, so identity IDs start at 1 in insertion
 * order. Each result is flattened with Join and compared as one string.
 */
using System;
using System.Data;
using System.IO;
using MessageLib.MessageTemplate;
using Xunit;

namespace MessageLib.Tests {
    public class ListTests : Db {
        [Fact]
        public void TemplateListPagesNewestFirstWithoutFinancialTemplates() {
            // The insert order gives IDs T1=1, T2=2, Other=3, T3=4 and F=5. Other has type 2, and
            // F is financial, so only T1, T2 and T3 can appear in the paged list.
            Run("insert into CRM_TemplateType (TemplateTypeName) values ('Notice')\n" +
                "insert into CRM_Template (TemplateType, TemplateName, OperatorCode) values (1, 'T1', 1)\n" +
                "insert into CRM_Template (TemplateType, TemplateName, OperatorCode) values (1, 'T2', 2)\n" +
                "insert into CRM_Template (TemplateType, TemplateName, OperatorCode) values (2, 'Other', 1)\n" +
                "insert into CRM_Template (TemplateType, TemplateName, OperatorCode) values (1, 'T3', 1)\n" +
                "insert into CRM_Template (TemplateType, TemplateName, IsFinacial) values (1, 'F', 1)");
            TemplateList list = new TemplateList("s1");
            // The name carries a table alias, so GetStandardWhereSql turns this pair into a
            // condition rather than an extra value.
            list.SetWhereSql("a.TemplateType=1");
            // Page 1 of size 2 takes the first two keys, newest first: T3 (ID 4, operator 1, Wang)
            // and T2 (operator 2, Li).
            Assert.Equal("T3|Notice|Wang,T2|Notice|Li", Join(list.GetPageData(1, 2), "TemplateName", "TemplateTypeName", "UserName"));
            // Page 2 covers key positions 2 to 3, and only T1 is left there.
            Assert.Equal("T1", Join(list.GetPageData(2, 2), "TemplateName"));
            // Unlike the paged list, Query returns the financial template F as well, still newest
            // first.
            Assert.Equal("F,T3,T2,T1", Join(new TemplateList().Query(" and a.TemplateType=1"), "TemplateName"));
        }

        // Customer 1 lives in house 4, under house 2; customer 2 in house 3. User 1 sent the first message, user 2 the second.
        static MessageList Messages(bool granted, string BindCondition) {
            // AncestorID lists the ancestor IDs between bars, so Flat (ID 4, '|1|2|') lies under
            // Park and Block, while Lane (ID 3, '|') lies under none. The two contents are 70 and
            // 71 characters long, on either side of the point where the expected MessageCount goes
            // from 1 to 2.
            Run("insert into CRM_HouseInfo (HouseName, AncestorID) values ('Park', '|')\n" +
                "insert into CRM_HouseInfo (HouseName, AncestorID) values ('Block', '|1|')\n" +
                "insert into CRM_HouseInfo (HouseName, AncestorID) values ('Lane', '|')\n" +
                "insert into CRM_HouseInfo (HouseName, AncestorID) values ('Flat', '|1|2|')\n" +
                "insert into Wygl_Tenement_CustomerInfo (CustomerName) values ('Zhang')\n" +
                "insert into Wygl_Tenement_CustomerInfo (CustomerName) values ('Zhao')\n" +
                "insert into Wygl_Tenement_Sales (CustomerID, HouseID) values ('1', 4)\n" +
                "insert into Wygl_Tenement_Sales (CustomerID, HouseID) values ('2', 3)\n" +
                "insert into CRM_Template (TemplateName) values ('Due')\n" +
                "insert into CRM_Batch (BatchName) values ('May')\n" +
                "insert into CRM_MessageInfo (TemplateID, BatchID, CustomerID, MessageContent, OperatorCode) values (1, 1, '1', '" + new string('a', 70) + "', 1)\n" +
                "insert into CRM_MessageInfo (CustomerID, MessageContent, OperatorCode) values ('2', '" + new string('a', 71) + "', 2)\n" +
                (granted ? "insert into System_UserRight (UserID, RightID) values (1, '8')" : ""));
            MessageList list = new MessageList("s1", "1");
            list.SetWhereSql(BindCondition);
            return list;
        }

        [Fact]
        public void MessageListShowsNamesLengthsAndCounts() {
            // Message 2 has no template or batch, so those columns come back empty. It is listed
            // first because the list is newest first.
            Assert.Equal("2|||Zhao|Li|71|2,1|Due|May|Zhang|Wang|70|1", Join(Messages(true, "").GetPageData(1, 10),
                "ID", "TemplateName", "BatchName", "CustomerName", "UserName", "MessageLength", "MessageCount"));
        }

        [Fact]
        public void MessageListWithoutRight8ShowsOnlyOwnMessages() {
            // Without right 8, only message 1 remains; it is the one whose operator matches the
            // session's UserID "1".
            Assert.Equal("1", Join(Messages(false, "").GetPageData(1, 10), "ID"));
        }

        [Fact]
        public void MessageListKeepsMessagesOfHousesUnderHouseID() {
            // HouseID has no alias, so it goes to the extra conditions. Message 1 stays because
            // customer 1's house 4 has house 2 in its ancestor path. Customer 2's house 3 has no
            // ancestors, so message 2 drops out.
            Assert.Equal("1", Join(Messages(true, "HouseID=2").GetPageData(1, 10), "ID"));
        }

        [Fact]
        public void ReplyListMatchesCustomerAndMessageType() {
            // The first reply's sender matches customer 1's mobile, and MessageType 1 has a name
            // under parameter type 60204004. The second reply matches neither.
            Run("insert into Wygl_Tenement_IndividualInfo (CustomerID, CustomerSurName, CustomerFirstName, MobilePhone) values (1, 'Zhang', 'San', '13900000001')\n" +
                "insert into System_ParamValue (ParamTypeID, ParamValueID, ParamValueName) values (60204004, 1, 'Reply')\n" +
                "insert into CRM_MessageBack (BackSource, BackContent, MessageType) values ('13900000001', 'ok', 1)\n" +
                "insert into CRM_MessageBack (BackSource, BackContent, MessageType) values ('13700000000', 'who', 2)");
            DataTable replies = new BackMessageList("s1").GetPageData(1, 10);
            // The unmatched reply comes first and shows empty customer and type names; the matched
            // one shows surname and first name joined with no space.
            Assert.Equal("who||,ok|ZhangSan|Reply", Join(replies, "BackContent", "CustomerName", "MessageType"));
            // The cast fails unless BackTime comes back as text.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)replies.Rows[0]["BackTime"]);
        }

    }

    public class SheetTests : Db {
        [Fact]
        public void BulkMessagesFromASheet() {
            // The copy must be in the upload folder before ProcessMessage runs, because
            // ProcessMessage reads the file by name from there.
            string path = Sheet("bulk.xlsx");
            // The expected output shows one row per Mobile|Message pair. A filled placeholder
            // appears in the first message, a placeholder left as written in the second, and the
            // same mobile listed twice.
            Assert.Equal("13900000001|Dear Li, you owe 20,13900000002|Hi [Nickname],13900000003|Hi,13900000003|Hi",
                Join(new ProcessMessageFromExcel().ProcessMessage(Path.GetTempPath(), "bulk.xlsx"), "Mobile", "Message"));
            // The uploaded file is deleted once it has been processed.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void BulkMessagesRefuseWrongNamesEmptySheetsAndOneColumn() {
            ProcessMessageFromExcel process = new ProcessMessageFromExcel();
            // bulk.txt is never copied, so a wrong extension is refused without needing a file.
            Assert.Equal("上传文件不符合接口规范！", Assert.Throws<Exception>(() => process.ProcessMessage(Path.GetTempPath(), "bulk.txt")).Message);
            Sheet("empty.xlsx");
            // The sheet has no data rows.
            Assert.Equal("上传文件没有发送数据！", Assert.Throws<Exception>(() => process.ProcessMessage(Path.GetTempPath(), "empty.xlsx")).Message);
            Sheet("onecolumn.xlsx");
            // A sheet with a single column gets the same refusal as a wrong file name.
            Assert.Equal("上传文件不符合接口规范！", Assert.Throws<Exception>(() => process.ProcessMessage(Path.GetTempPath(), "onecolumn.xlsx")).Message);
        }

        // Copies a sheet to where ProcessMessage looks for an upload under the temporary folder.
        static string Sheet(string FileName) {
            // Backslashes are appended to the temporary path. The folder must already exist, since
            // File.Copy creates no directories.
            string path = Path.GetTempPath() + "\\Upload\\CrmManagement\\MemberManagement\\" + FileName;
            // Overwriting replaces a copy left behind by an earlier run.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sheets", FileName), path, true);
            return path;
        }
    }
}

using System;
using System.Data;
using MessageLib.MessageTemplate;
using Xunit;

namespace MessageLib.Tests {
    public class TemplateTests : Db {
        [Fact]
        public void AddGetUpdateAndDeleteATemplate() {
            TemplateEdit edit = new TemplateEdit();
            edit.AddTemplate("1", "Due", "Pay [Amount]", "2030-01-31", "1");
            edit.AddTemplate("2", "Repair", "Done", "2030-02-01", "2", "3", "4", "5", "6");
            Run("insert into System_Action (MessageTemplate) values (1)\ninsert into System_Action (MessageTemplate) values (2)");

            DataRow row = edit.GetTemplate("1").Rows[0];
            Assert.Equal(new object[] { "Due", "Pay [Amount]", "2030-01-31", "Wang" },
                new object[] { row["TemplateName"], row["TemplateContent"], row["ExpireDate"], row["UserName"] });
            row = edit.GetTemplate("2").Rows[0];
            Assert.Equal(new object[] { 3, 4, 5, 6, "Li" },
                new object[] { row["MessageType"], row["BusinessType"], row["BusinessStepID"], row["BusinessUserType"], row["UserName"] });

            edit.UpdateTemplate("2", "Late", "Now", "2031-03-04", "1");
            edit.UpdateTemplate("1", "Fixed", "Thanks", "2031-05-06", "7", "8", "9", "10", "2");
            row = edit.GetTemplate("1").Rows[0];
            Assert.Equal(new object[] { 2, "Late", "Now", "2031-03-04" },
                new object[] { row["TemplateType"], row["TemplateName"], row["TemplateContent"], row["ExpireDate"] });
            row = edit.GetTemplate("2").Rows[0];
            Assert.Equal(new object[] { 1, "Fixed", 7, 10, "2031-05-06" },
                new object[] { row["TemplateType"], row["TemplateName"], row["MessageType"], row["BusinessUserType"], row["ExpireDate"] });

            edit.DeleteTemplate("1");
            Assert.Empty(edit.GetTemplate("1").Rows);
            Assert.Equal("0,2", string.Join(",", Array.ConvertAll(Query("select MessageTemplate from System_Action order by 1").Select(), r => r[0])));
        }
    }
}

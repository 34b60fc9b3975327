/*
 * Covers creating, reading, updating and deleting message templates, and the pickers that list
 * template types, templates and batches. It also covers saving a group query and reading templates
 * through TemplateOperate. The expected rows show how each argument position maps to a column.
 */
using System.Data;
using COSystemLib;
using MessageLib.MessageTemplate;
using Xunit;

namespace MessageLib.Tests {
    public class TemplateTests : Db {
        [Fact]
        public void AddGetUpdateAndDeleteATemplate() {
            TemplateEdit edit = new TemplateEdit();
            // The arguments are type, name, content, expiry date and operator; operator 1 shows as
            // Wang. The longer form also sets MessageType, BusinessType, BusinessStepID and
            // BusinessUserType, and operator 2 shows as Li.
            edit.AddTemplate("1", "Due", "Pay [Amount]", "2030-01-31", "1");
            edit.AddTemplate("2", "Repair", "Done", "2030-02-01", "2", "3", "4", "5", "6");
            // These rows refer to templates 1 and 2 so the delete below can be checked.
            Run("insert into System_Action (MessageTemplate) values (1)\ninsert into System_Action (MessageTemplate) values (2)");

            DataRow row = edit.GetTemplate("1").Rows[0];
            // ExpireDate comes back as the text "2030-01-31".
            Assert.Equal(new object[] { "Due", "Pay [Amount]", "2030-01-31", "Wang" },
                new object[] { row["TemplateName"], row["TemplateContent"], row["ExpireDate"], row["UserName"] });
            row = edit.GetTemplate("2").Rows[0];
            Assert.Equal(new object[] { 3, 4, 5, 6, "Li" },
                new object[] { row["MessageType"], row["BusinessType"], row["BusinessStepID"], row["BusinessUserType"], row["UserName"] });

            // In UpdateTemplate the template ID comes last: this call changes template 1 to type
            // 2, and the next call changes template 2 to type 1.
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
            // Deleting template 1 resets the action that referred to it to 0 and leaves the action
            // pointing at template 2 unchanged.
            Assert.Equal("0,2", Join(Query("select MessageTemplate from System_Action order by 1"), "MessageTemplate"));
        }

        [Fact]
        public void PickersListTypesTemplatesAndBatches() {
            // The inserts give IDs Live=1 (type 2, future), Old=2 (type 1, expired) and Money=3
            // (financial). Batch Spring (ID 1) has expired; Summer (ID 2) has not.
            Run("insert into CRM_TemplateType (TemplateTypeName) values ('Notice')\ninsert into CRM_TemplateType (TemplateTypeName) values ('Bill')\n" +
                "insert into CRM_Template (TemplateType, TemplateName, ExpireDate) values (2, 'Live', '2099-01-01')\n" +
                "insert into CRM_Template (TemplateType, TemplateName, ExpireDate) values (1, 'Old', '2000-01-01')\n" +
                "insert into CRM_Template (TemplateType, TemplateName, ExpireDate, IsFinacial) values (1, 'Money', '2099-01-01', 1)\n" +
                "insert into CRM_Batch (BatchName, ExpireDate) values ('Spring', '2000-01-01')\n" +
                "insert into CRM_Batch (BatchName, ExpireDate) values ('Summer', '2099-01-01')");
            MessageHelp help = new MessageHelp();
            Assert.Equal("1|Notice,2|Bill", Join(help.GetTemplateTypeWithAll(), "Value", "Label"));
            // Templates are listed newest first, and the financial Money template is left out.
            Assert.Equal("2|Old,1|Live", Join(help.GetTemplateWithAll(), "Value", "Label"));
            // The expired Old template is dropped here.
            Assert.Equal("Live", Join(help.GetTemplateWithNoExpire(), "Label"));
            Assert.Equal("Old", Join(help.GetTemplates("1"), "Label"));
            // An empty type lists every non-financial template, whatever its expiry date.
            Assert.Equal("Old,Live", Join(help.GetTemplates(""), "Label"));
            // Batches are listed by ascending ID, unlike templates.
            Assert.Equal("1|Spring,2|Summer", Join(help.GetBatchWithAll(), "Value", "Label"));
            Assert.Equal("Summer", Join(help.GetBatchWithNoExpire(), "Label"));

            help.SaveGroup("Owners", "a.Name='Li'", "1");
            // Single quotes in the condition are stored as §, so a.Name='Li' is saved as
            // a.Name=§Li§.
            Assert.Equal("Owners|a.Name=§Li§|1", Join(Query("select * from CRM_GroupSet"), "GroupName", "QueryCondition", "OperatorCode"));
        }

        [Fact]
        public void TemplatesByProcedure() {
            // A has type 1, B has type 2, and F is a financial template.
            Run("insert into CRM_Template (TemplateType, TemplateName) values (1, 'A')\ninsert into CRM_Template (TemplateType, TemplateName) values (2, 'B')\n" +
                "insert into CRM_Template (TemplateType, TemplateName, IsFinacial) values (1, 'F', 1)");
            ParameterList paramList = new ParameterList();
            // With no parameters, both non-financial templates come back, newest first.
            Assert.Equal("B,A", Join(new TemplateOperate().Query(paramList), "TemplateName"));
            // addParameter trims the leading @, so the value is stored under TemplateType.
            paramList.addParameter("@TemplateType", SqlDbType.Int, 0, 2);
            Assert.Equal("B", Join(new TemplateOperate().Query(paramList), "TemplateName"));
        }
    }
}

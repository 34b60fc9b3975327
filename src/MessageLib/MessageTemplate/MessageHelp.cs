/*
 * Supplies lookup tables for templates, template types and batches, and saves named client groups.
 * Each lookup renames an ID as Value and a name as Label, so every result has the same two-column
 * shape. Template lookups keep only rows with IsFinacial = 0. The NoExpire variants also drop rows
 * whose ExpireDate has passed.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using COSystemLib;
using COSystemLib.Base;

namespace MessageLib.MessageTemplate {
    public class MessageHelp {
        public MessageHelp() { }

        /// <summary>
        /// No extra "all" row is added; the table holds only CRM_TemplateType rows, in ID order.
        /// </summary>
        public DataTable GetTemplateTypeWithAll() {
            string SqlCode;
            DataTable TemplateType = new DataTable();

            SqlCode = "select ID Value, TemplateTypeName Label from CRM_TemplateType order by ID";
            DataSource.Query(SqlCode, null, TemplateType);

            return TemplateType;
        }

        public DataTable GetTemplateWithAll() {
            string SqlCode;
            DataTable Template = new DataTable();

            // Ordering by TemplateType, then ID, keeps templates of one type together.
            SqlCode = "select ID Value, TemplateName Label from CRM_Template where IsFinacial = 0 order by TemplateType, ID";
            DataSource.Query(SqlCode, null, Template);

            return Template;
        }

        public DataTable GetTemplateWithNoExpire() {
            string SqlCode;
            DataTable Template = new DataTable();

            // ExpireDate is compared with the current server time including the time of day. An
            // expiry with no time part is therefore excluded from the start of that day.
            SqlCode = "select ID Value, TemplateName Label\r\n" +
                      "from CRM_Template\r\n" +
                      "where IsFinacial = 0 and ExpireDate >= getDate()\r\n" +
                      "order by TemplateType, ID ";
            DataSource.Query(SqlCode, null, Template);

            return Template;
        }

        public DataTable GetTemplates(string TemplateType) {
            string SqlCode;
            ParameterList paramList = new ParameterList();
            DataTable Template = new DataTable();

            SqlCode = "select ID Value, TemplateName Label\r\n" +
                      "from CRM_Template where IsFinacial = 0 \r\n";
            // An empty TemplateType skips the filter and lists all non-financial templates; a null
            // value throws on Length.
            if (TemplateType.Length > 0) {
                SqlCode += "and TemplateType = @TemplateType\r\n";
                paramList.addParameter("@TemplateType", SqlDbType.VarChar, 0, TemplateType);
            }

            SqlCode += "order by TemplateType, ID";

            DataSource.Query(SqlCode, paramList, Template);

            return Template;
        }

        public DataTable GetBatchWithAll() {
            string SqlCode;
            DataTable Batch = new DataTable();

            SqlCode = "select ID Value, BatchName Label from CRM_Batch order by ID";
            DataSource.Query(SqlCode, null, Batch);

            return Batch;
        }

        public DataTable GetBatchWithNoExpire() {
            string SqlCode;
            DataTable Batch = new DataTable();

            // Same rule as the template version: a batch is listed only while ExpireDate is at or
            // after the current time.
            SqlCode = "select ID Value, BatchName Label\r\n" +
                      "from CRM_Batch\r\n" +
                      "where ExpireDate >= getDate()\r\n" +
                      "order by ID ";
            DataSource.Query(SqlCode, null, Batch);

            return Batch;
        }

        /// <summary>
        /// DefineType is fixed at 2 and IsForClient at 1. Single quotes in QueryCondition are
        /// stored as '§', so whoever reads the condition back gets '§' where quotes were. A null
        /// QueryCondition throws, while a null name or user becomes "".
        /// </summary>
        public void SaveGroup(string GroupName, string QueryCondition, string UserID) {
            string SqlCode;
            ParameterList paramList;
            ReturnCode TempReturnCode;

            SqlCode = "insert into CRM_GroupSet (GroupName, DefineType, QueryCondition, OperatorCode, CreateTime, IsForClient)\r\n" +
                      "values (@GroupName,2,@QueryCondition,@UserID,getDate(),1)";
            paramList = new ParameterList();
            paramList.addParameter("@GroupName", SqlDbType.VarChar, 0, GroupName ?? string.Empty);
            paramList.addParameter("@QueryCondition", SqlDbType.VarChar, 0, QueryCondition.Replace("'", "§"));
            paramList.addParameter("@UserID", SqlDbType.VarChar, 0, UserID ?? string.Empty);
            TempReturnCode = DataSource.Execute(SqlCode, paramList);
            // Only a negative code throws, so a zero code passes silently.
            if (TempReturnCode.Code < 0) {
                throw(new Exception(TempReturnCode.Summary));
            }
        }
    }
}

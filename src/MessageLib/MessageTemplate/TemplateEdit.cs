/*
 * Reads, inserts, updates and deletes single message templates in CRM_Template with parameterized
 * statements. Add and update each come in two forms. The short form writes type, name, content and
 * expiry. The long overload also writes MessageType, BusinessType, BusinessStepID and
 * BusinessUserType. Writes turn null text arguments, except TemplateType and RowID, into "", and
 * throw only when the data source returns a negative code. Deleting a template also clears
 * System_Action references to it.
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
    public class TemplateEdit {
        public TemplateEdit() { }

        /// <summary>
        /// Returns an empty table when no template has this ID. ExpireDate comes back as
        /// yyyy-mm-dd, and UserName is null when the operator has no System_Users row.
        /// </summary>
        public DataTable GetTemplate(string RowID) {
            DataTable ReturnValue = new DataTable();
            string SqlCode;
            ParameterList paramList;

            SqlCode = "select a.ID, a.TemplateType, a.TemplateName, a.TemplateContent,a.MessageType,a.BusinessType,a.BusinessStepID,a.BusinessUserType, Convert(varchar(10),a.ExpireDate,120) ExpireDate, b.UserName\r\n" +
                      "from CRM_Template a\r\n" +
                      "left join System_Users b on b.UserID = a.OperatorCode\r\n" +
                      "where a.ID = @RowID";
            paramList = new ParameterList();
            paramList.addParameter("@RowID", SqlDbType.VarChar, 0, RowID);
            DataSource.Query(SqlCode, paramList, ReturnValue);

            return ReturnValue;
        }

        /// <summary>
        /// The insert lists only five columns, so MessageType, the business fields, IsFinacial,
        /// CreateDate and any other column take their table defaults.
        /// </summary>
        public void AddTemplate(string TemplateType, string TemplateName, string TemplateContent, string ExpireDate, string UserID) {
            string SqlCode;
            ParameterList paramList;
            ReturnCode TempReturnCode;

            SqlCode = "insert into CRM_Template (TemplateType, TemplateName, TemplateContent, ExpireDate, OperatorCode)\r\n" +
                      "values (@TemplateType,@TemplateName,@TemplateContent,@ExpireDate,@UserID)";
            paramList = new ParameterList();
            // TemplateType is the only value not converted from null to "", so a null is passed to
            // addParameter as it is.
            paramList.addParameter("@TemplateType", SqlDbType.VarChar, 0, TemplateType);
            paramList.addParameter("@TemplateName", SqlDbType.VarChar, 0, TemplateName ?? string.Empty);
            paramList.addParameter("@TemplateContent", SqlDbType.VarChar, 0, TemplateContent ?? string.Empty);
            paramList.addParameter("@ExpireDate", SqlDbType.VarChar, 0, ExpireDate ?? string.Empty);
            paramList.addParameter("@UserID", SqlDbType.VarChar, 0, UserID ?? string.Empty);
            TempReturnCode = DataSource.Execute(SqlCode, paramList);
            // A zero code does not throw, so the caller cannot tell a zero-row insert from
            // success.
            if (TempReturnCode.Code < 0) {
                throw(new Exception(TempReturnCode.Summary));
            }
        }
        /// <summary>
        /// This overload also fills the four business columns. All nine values go in as VarChar,
        /// and the null-to-"" rule covers every one except TemplateType.
        /// </summary>
        public void AddTemplate(string TemplateType, string TemplateName, string TemplateContent, string ExpireDate, string UserID,string MessageType,string BusinessType,string BusinessStepID,string BusinessUserType)
        {
            string SqlCode;
            ParameterList paramList;
            ReturnCode TempReturnCode;

            SqlCode = "insert into CRM_Template (TemplateType, TemplateName, TemplateContent, ExpireDate, OperatorCode,MessageType,BusinessType,BusinessStepID,BusinessUserType)\r\n" +
                      "values (@TemplateType,@TemplateName,@TemplateContent,@ExpireDate,@UserID,@MessageType,@BusinessType,@BusinessStepID,@BusinessUserType)";
            paramList = new ParameterList();
            paramList.addParameter("@TemplateType", SqlDbType.VarChar, 0, TemplateType);
            paramList.addParameter("@TemplateName", SqlDbType.VarChar, 0, TemplateName ?? string.Empty);
            paramList.addParameter("@TemplateContent", SqlDbType.VarChar, 0, TemplateContent ?? string.Empty);
            paramList.addParameter("@ExpireDate", SqlDbType.VarChar, 0, ExpireDate ?? string.Empty);
            paramList.addParameter("@UserID", SqlDbType.VarChar, 0, UserID ?? string.Empty);
            paramList.addParameter("@MessageType", SqlDbType.VarChar, 0, MessageType ?? string.Empty);
            paramList.addParameter("@BusinessType", SqlDbType.VarChar, 0, BusinessType ?? string.Empty);
            paramList.addParameter("@BusinessStepID", SqlDbType.VarChar, 0, BusinessStepID ?? string.Empty);
            paramList.addParameter("@BusinessUserType", SqlDbType.VarChar, 0, BusinessUserType ?? string.Empty);
            TempReturnCode = DataSource.Execute(SqlCode, paramList);
            if (TempReturnCode.Code < 0)
            {
                throw (new Exception(TempReturnCode.Summary));
            }
        }

        /// <summary>
        /// Overwrites only type, name, content and expiry; MessageType and the business columns
        /// keep their stored values. An unknown RowID throws only if the data source reports a
        /// negative code.
        /// </summary>
        public void UpdateTemplate(string TemplateType, string TemplateName, string TemplateContent, string ExpireDate, string RowID) {
            string SqlCode;
            ParameterList paramList;
            ReturnCode TempReturnCode;

            SqlCode = "update CRM_Template set TemplateType = @TemplateType,\r\n" +
                      "TemplateName = @TemplateName,\r\n" +
                      "TemplateContent = @TemplateContent,\r\n" +
                      "ExpireDate = @ExpireDate\r\n" +
                      "where ID = @RowID";
            paramList = new ParameterList();
            paramList.addParameter("@TemplateType", SqlDbType.VarChar, 0, TemplateType);
            paramList.addParameter("@TemplateName", SqlDbType.VarChar, 0, TemplateName ?? string.Empty);
            paramList.addParameter("@TemplateContent", SqlDbType.VarChar, 0, TemplateContent ?? string.Empty);
            paramList.addParameter("@ExpireDate", SqlDbType.VarChar, 0, ExpireDate ?? string.Empty);
            // RowID is not converted from null; with null the WHERE clause matches no row.
            paramList.addParameter("@RowID", SqlDbType.VarChar, 0, RowID);
            TempReturnCode = DataSource.Execute(SqlCode, paramList);
            if (TempReturnCode.Code < 0) {
                throw(new Exception(TempReturnCode.Summary));
            }
        }

        /// <summary>
        /// In this overload the business fields come after ExpireDate and RowID is last, unlike the
        /// long AddTemplate, where UserID comes fifth. Positional callers must follow this order.
        /// </summary>
        public void UpdateTemplate(string TemplateType, string TemplateName, string TemplateContent, string ExpireDate, string MessageType, string BusinessType, string BusinessStepID, string BusinessUserType,string RowID)
        {
            string SqlCode;
            ParameterList paramList;
            ReturnCode TempReturnCode;

            SqlCode = "update CRM_Template set TemplateType = @TemplateType,\r\n" +
                      "TemplateName = @TemplateName,\r\n" +
                      "TemplateContent = @TemplateContent,\r\n" +
                      "MessageType = @MessageType,\r\n" +
                      "BusinessType = @BusinessType,\r\n" +
                      "BusinessStepID = @BusinessStepID,\r\n" +
                      "BusinessUserType = @BusinessUserType,\r\n" +
                      "ExpireDate = @ExpireDate\r\n" +
                      "where ID = @RowID";
            paramList = new ParameterList();
            paramList.addParameter("@TemplateType", SqlDbType.VarChar, 0, TemplateType);
            paramList.addParameter("@TemplateName", SqlDbType.VarChar, 0, TemplateName ?? string.Empty);
            paramList.addParameter("@TemplateContent", SqlDbType.VarChar, 0, TemplateContent ?? string.Empty);
            paramList.addParameter("@MessageType", SqlDbType.VarChar, 0, MessageType ?? string.Empty);
            paramList.addParameter("@BusinessType", SqlDbType.VarChar, 0, BusinessType ?? string.Empty);
            paramList.addParameter("@BusinessStepID", SqlDbType.VarChar, 0, BusinessStepID ?? string.Empty);
            paramList.addParameter("@BusinessUserType", SqlDbType.VarChar, 0, BusinessUserType ?? string.Empty);
            paramList.addParameter("@ExpireDate", SqlDbType.VarChar, 0, ExpireDate ?? string.Empty);
            paramList.addParameter("@RowID", SqlDbType.VarChar, 0, RowID);
            // A negative code throws; zero or a positive code returns normally.
            TempReturnCode = DataSource.Execute(SqlCode, paramList);
            if (TempReturnCode.Code < 0)
            {
                throw (new Exception(TempReturnCode.Summary));
            }
        }
        public void DeleteTemplate(string RowID) {
            string SqlCode;
            ParameterList paramList;
            ReturnCode TempReturnCode;

            // Both statements run in one batch with the same @RowID. Any System_Action whose
            // MessageTemplate equals the deleted ID is set to 0, so no action keeps pointing at
            // the removed template.
            SqlCode = "delete from CRM_Template where ID = @RowID\r\n" +
                      "update System_Action set MessageTemplate = 0 where MessageTemplate = @RowID";
            paramList = new ParameterList();
            paramList.addParameter("@RowID", SqlDbType.VarChar, 0, RowID);
            TempReturnCode = DataSource.Execute(SqlCode, paramList);
            if (TempReturnCode.Code < 0) {
                throw(new Exception(TempReturnCode.Summary));
            }
        }
    }
}

/*
 * Gives a paged listing of generated messages from CRM_MessageInfo with template, batch, customer,
 * operator and send-result details. The constructor registers the SQL fragments with
 * PaginationQuery. SetWhereSql adds the standard conditions and an optional house filter through
 * the sales and house joins. Users without grant "8" are limited to their own messages. The sales
 * and send joins can repeat a message, so both selects use distinct.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using COSystemLib;

namespace MessageLib.MessageTemplate {
    public class MessageList : PaginationQuery {
        private string UserID = string.Empty;

        public MessageList(string SessionID, string UserID) {
            this.UserID = UserID;

            DefineBusinessKey(SessionID + "_PRIMARYBUFFERKEY");
            DefineSelectKeySql(this.GetSelectKeySql());
            DefineSelectDataSql(this.GetSelectDataSql());
            DefineFromAndJoinSql(this.GetFromAndJoinSql());
            DefineWhereSql(this.GetWhereSql());
            DefineOrderSql(this.GetOrderSql());
        }

        private string GetSelectKeySql() {
            string SqlCode;

            SqlCode = "select distinct a.ID\r\n";

            return SqlCode;
        }

        private string GetSelectDataSql() {
            string SqlCode;

            // MessageCount is the length divided by 70, rounded up. For 140 characters, 2.00
            // equals 2, giving 2; for 141, 2.01 differs from 2, giving 3. Dates keep only
            // yyyy-mm-dd.
            SqlCode = "select distinct a.ID, b.TemplateName, c.BatchName, a.Destination, a.MessageContent,Len(a.MessageContent) As MessageLength,\n " +
                      "Case When Convert(decimal(9,2),Len(a.MessageContent)/70.00)=Convert(decimal(9,2),Len(a.MessageContent)/70) Then Len(a.MessageContent)/70 \n " +
                      "Else (Len(a.MessageContent)/70)+1 \n End As MessageCount," +
                      "f.ResponseValue, \n" +
                      " Convert(varchar(10), a.GenerateTime, 120) GenerateTime, Convert(varchar(10), a.SendTime, 120) SendTime, a.MessageStatus, d.CustomerName, g.UserName\r\n";

            return SqlCode;
        }

        private string GetFromAndJoinSql() {
            string SqlCode;

            // The customer join converts d.ID to varchar to compare it with CustomerID. Rows that
            // differ only in ResponseValue survive distinct as separate lines.
            SqlCode = "from CRM_MessageInfo a\r\n" +
                      "left join CRM_Template b on b.ID = a.TemplateID\r\n" +
                      "left join CRM_Batch c on c.ID = a.BatchID\r\n" +
                      "left join Wygl_Tenement_CustomerInfo d on Convert(varchar,d.ID) = a.CustomerID\r\n" +
                      "left join System_Users g on g.UserID = a.OperatorCode\r\n" +
                      "left join Wygl_Tenement_Sales x on x.CustomerID = a.CustomerID\r\n" +
                      "left join CRM_HouseInfo y on y.ID = x.HouseID\r\n" +
                      "left join CRM_MessageSend f on f.MessageID = a.ID\r\n";

            return SqlCode;
        }

        private string GetWhereSql() {
            string SqlCode;

            SqlCode = "where 1 = 1 ";

            return SqlCode;
        }

        private string GetOrderSql() {
            string SqlCode;

            SqlCode = " order by a.ID desc";

            return SqlCode;
        }

        public override void SetWhereSql(string BindCondition) {
            Hashtable ExtraConditions = new Hashtable();

            WhereSql += GetStandardWhereSql(BindCondition, out ExtraConditions);

            if (ExtraConditions.ContainsKey("HouseID")) {
                // Matches the chosen house and its descendants through the ancestor path. For
                // HouseID 5, a house with AncestorID '|1|5|' and ID 9 gives '|1|5|9|', which
                // contains '|5|'.
                WhereSql += " and y.AncestorID + convert(varchar(10),y.ID) + '|' like '%|" + ExtraConditions["HouseID"].ToString().Replace("'", "''") + "|%'\r\n";
            }
            // Without grant "8", only rows whose OperatorCode equals the session UserID are shown;
            // a null OperatorCode counts as 0.
            if (!new SystemUtil().IsGranted(System.Web.HttpContext.Current.Session["UserID"].ToString(), "8")) {
                WhereSql += " And IsNull(A.OperatorCode,0) ='" + System.Web.HttpContext.Current.Session["UserID"].ToString() + "' \n";
            }
            DefineWhereSql(WhereSql);
        }
    }
}

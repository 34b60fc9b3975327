/*
 * Defines the paged listing of replies stored in CRM_MessageBack. The constructor gives the
 * PaginationQuery base its key query, data query, from/join, where and order fragments under a
 * session-based buffer key. SetWhereSql later appends the standard conditions built from a bind
 * string. Each reply is joined to individuals by sender and labelled through System_ParamValue.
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
    public class BackMessageList : PaginationQuery {
        public BackMessageList(string SessionID) {
            DefineBusinessKey(SessionID + "_PRIMARYBUFFERKEY");
            DefineSelectKeySql(this.GetSelectKeySql());
            DefineSelectDataSql(this.GetSelectDataSql());
            DefineFromAndJoinSql(this.GetFromAndJoinSql());
            DefineWhereSql(this.GetWhereSql());
            DefineOrderSql(this.GetOrderSql());
        }

        private string GetSelectKeySql() {
            string SqlCode;

            // The key query selects only IDs; the data query supplies the displayed columns.
            SqlCode = "select a.ID\r\n";

            return SqlCode;
        }

        private string GetSelectDataSql() {
            string SqlCode;

            SqlCode = "select a.ID, b.CustomerID, b.CustomerSurName + b.CustomerFirstName CustomerName, a.BackSource, " +
                      "Convert(varchar(19),a.BackTime,120) BackTime, a.BackContent,c.ParamValueName as MessageType\r\n";

            return SqlCode;
        }

        private string GetFromAndJoinSql() {
            string SqlCode;

            // The sender is matched by containment in MobilePhone or Pas. If several individuals
            // match one sender, the reply appears once per match.
            SqlCode = "from CRM_MessageBack a\r\n" +
                      "left join Wygl_Tenement_IndividualInfo b on b.MobilePhone like '%' + a.BackSource + '%' or b.Pas like '%' + a.BackSource + '%'\r\n" +
                      "left join System_ParamValue c on c.ParamTypeID=60204004 and c.ParamValueID=a.MessageType \r\n";


            return SqlCode;
        }

        private string GetWhereSql() {
            string SqlCode;

            SqlCode = "where 1 = 1 ";

            return SqlCode;
        }

        private string GetOrderSql() {
            string SqlCode;

            SqlCode =
                "order by a.ID desc";

            return SqlCode;
        }

        public override void SetWhereSql(string BindCondition) {
            Hashtable ExtraConditions = new Hashtable();

            // This appends to the current WhereSql, so repeated calls stack conditions.
            // ExtraConditions is filled but not used here.
            WhereSql += GetStandardWhereSql(BindCondition, out ExtraConditions);
            DefineWhereSql(WhereSql);
        }
    }
}

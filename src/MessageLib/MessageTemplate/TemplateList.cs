/*
 * Gives a paged listing of non-financial templates with their type name and operator, plus an
 * unpaged Query over all templates. The constructor that takes a session ID registers the key
 * query, data query, from/join, where and order fragments with PaginationQuery. The parameterless
 * constructor registers none of them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using COSystemLib;

namespace MessageLib.MessageTemplate {
    public class TemplateList : PaginationQuery {
        public TemplateList(string SessionID) {
            DefineBusinessKey(SessionID + "_PRIMARYBUFFERKEY");
            DefineSelectKeySql(this.GetSelectKeySql());
            DefineSelectDataSql(this.GetSelectDataSql());
            DefineFromAndJoinSql(this.GetFromAndJoinSql());
            DefineWhereSql(this.GetWhereSql());
            DefineOrderSql(this.GetOrderSql());
        }

        public TemplateList() { }

        private string GetSelectKeySql() {
            string SqlCode;

            SqlCode = "select a.ID\r\n";

            return SqlCode;
        }

        private string GetSelectDataSql() {
            string SqlCode;

            // The data query shows CreateDate and ExpireDate as yyyy-mm-dd and adds the type name
            // and operator user name from the joins.
            SqlCode = "select a.ID, b.TemplateTypeName, a.TemplateName, a.TemplateContent, a.MessageType,a.BusinessType,a.BusinessStepID,a.BusinessUserType, " +
                      "Convert(varchar(10),a.CreateDate,120) CreateDate, Convert(varchar(10),a.ExpireDate,120) ExpireDate, c.UserName\r\n";

            return SqlCode;
        }

        private string GetFromAndJoinSql() {
            string SqlCode;

            SqlCode = "from CRM_Template a\r\n" +
                      "left join CRM_TemplateType b on b.ID = a.TemplateType\r\n" +
                      "left join System_Users c on c.UserID = a.OperatorCode\r\n";

            return SqlCode;
        }

        private string GetWhereSql() {
            string SqlCode;

            // The base WHERE already holds the IsFinacial = 0 filter, so the standard conditions
            // are added after it.
            SqlCode = "where IsFinacial = 0 ";

            return SqlCode;
        }

        private string GetOrderSql() {
            string SqlCode;

            SqlCode = "order by a.ID desc";

            return SqlCode;
        }

        public override void SetWhereSql(string BindCondition) {
            Hashtable ExtraConditions = new Hashtable();

            // This appends to the current WhereSql, so repeated calls stack conditions;
            // ExtraConditions is not used here.
            WhereSql += GetStandardWhereSql(BindCondition, out ExtraConditions);
            DefineWhereSql(WhereSql);
        }
        /// <summary>
        /// Unlike the paged list, Query does not filter on IsFinacial. Condition is pasted after
        /// "Where 1=1" and must begin with "And"; a null Condition adds nothing. It returns every
        /// template column plus the type and operator names, newest first.
        /// </summary>
        public System.Data.DataTable Query(string Condition) {
            string SqlCode;

            SqlCode = @"
select 
a.*,
b.TemplateTypeName,
c.UserName
from CRM_Template a
left join CRM_TemplateType b on b.ID = a.TemplateType
left join System_Users c on c.UserID = a.OperatorCode
Where 1=1
";
            SqlCode += Condition;

            SqlCode += " Order By A.ID Desc ";
            System.Data.DataTable ReturnValue = new System.Data.DataTable();
            DataSource.Query(SqlCode, null, ReturnValue);

            return ReturnValue;
        }
    }
}

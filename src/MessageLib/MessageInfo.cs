/*
 * Records outgoing text messages and reads back the send log. SendMessage inserts a row into
 * CRM_MessageInfo and then a matching CRM_MessageSend row that carries the new message ID. Both
 * inserts run inside one explicit transaction batch. The query overload lists CRM_MessageSend
 * rows, newest first, with the operator's user name joined from System_Users. Both methods turn a
 * data-source code of zero or below into an exception carrying its summary.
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
namespace MessageLib {
    public class MessageInfo : BusinessBase
    {
        /// <summary>
        /// Passes the table name "Crm_MessageInfo" to BusinessBase.
        /// </summary>
        public MessageInfo()
            : base("Crm_MessageInfo")
        {
        }
       
        public ReturnCode SendMessage(string Destination, string LinkName, string MessageContent, string BusinessID, string BusinessType, long UserID)
        {
            string SqlCode;
            ParameterList paramList;
            ReturnCode tmpReturnCode;

            // An empty business ID or type becomes "0" so the BigInt and Int parameters get a
            // number; only "" is replaced, not null.
            if (BusinessID == "")
            {
                BusinessID = "0";
            }
            if (BusinessType == "")
            {
                BusinessType = "0";
            }
            // SCOPE_IDENTITY reads the ID made by the first insert, so the CRM_MessageSend row
            // references the CRM_MessageInfo row just written; MessageStatus always starts at 0.
            SqlCode = @"begin tran
declare @MessageID bigint 
insert into CRM_MessageInfo(Destination,MessageContent,OperatorCode,MessageStatus,BusinessType)
values(@Destination,@MessageContent,@UserID,0,@BusinessType) 
set @MessageID = SCOPE_IDENTITY()	
insert into CRM_MessageSend (MessageID,Destination,MessageContent,BusinessID,BusinessType,LinkName,OperateUserID)
values(@MessageID,@Destination,@MessageContent,@BusinessID,@BusinessType,@LinkName,@UserID) 
commit tran";
            paramList = new ParameterList();
            paramList.addParameter("@Destination", SqlDbType.VarChar, 12, Destination);
            paramList.addParameter("@LinkName", SqlDbType.VarChar, 200, LinkName);
            paramList.addParameter("@MessageContent", SqlDbType.VarChar, 1000, MessageContent);
            paramList.addParameter("@BusinessID", SqlDbType.BigInt, 0, BusinessID);
            paramList.addParameter("@BusinessType", SqlDbType.Int, 0, BusinessType);
            paramList.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            tmpReturnCode = DataSource.Execute(SqlCode, paramList);
            // Zero or below counts as failure, so a caller either gets a positive code back or
            // catches an exception.
            if (tmpReturnCode.Code <= 0)
            {
                throw new Exception(tmpReturnCode.Summary);
            }
            return tmpReturnCode;
        }

        /// <summary>
        /// SqlCondition is pasted after "where 1=1", so it must begin with "and"; an empty string
        /// lists every send row. SendTime uses style 120 (yyyy-mm-dd hh:mi:ss), and an unmatched
        /// operator gives ''.
        /// </summary>
        public DataTable SendMessage(string SqlCondition)
        {
            string SqlCode;

            SqlCode = @"select a.LinkName,a.Destination,a.MessageContent,a.MessageStatus,a.ResponseValue,convert(varchar(19),a.SendTime,120) as SendTime,ISNULL(u1.UserName,'') as OperateUserName 
from CRM_MessageSend a 
left join System_Users u1 on u1.UserID = a.OperateUserID 
where 1=1 " + SqlCondition + "  " + @"
order by a.ID desc";
            DataTable ReturnValue = new DataTable();
            ReturnCode TmpReturnCode = DataSource.Query(SqlCode, null, ReturnValue);
            if (TmpReturnCode.Code <= 0)
            {
                throw new Exception(TmpReturnCode.Summary);
            }
            return ReturnValue;
        }
    }
}

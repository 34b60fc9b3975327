/*
 * Counts and lists CRM_MessageSend entries with ReadStatus = 1. The summary groups them by
 * precinct and business type, adds a grand-total row through a union, and labels groups with house
 * and business names. The detail query returns each entry with labels and its segment count. Both
 * take a condition string spliced into the SQL, which must begin with "And".
 */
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
   public class MessageStatistics
    {
        public MessageStatistics() { }

        public DataTable MessageSendStatistics(string Conditions) {

            string SqlCode = "";
            DataTable tb = new DataTable();
            // {0} appears in both halves of the union, so the total uses the same filter as the
            // groups. The total row has -1 for precinct and business: it gets an empty business
            // name and a fixed ResName. Business 0, which includes null types, gets a fixed label.
            // Sorting on IsNull(C.ID, 9999999999) puts rows without a matching house, including
            // the total, last.
            SqlCode = string.Format(@"
Select 
Case When B.Business=-1 Then '' When B.Business=0 Then '群发短信' Else P.ParamValueName End as BusinessName,
C.HouseName,
Case When B.PrecinctID=-1 Then '总计' Else Isnull(C.HouseName,'其他') End As ResName,

B.* From (
Select  IsNull(A.PrecinctID,0) As PrecinctID,IsNull(A.BusinessType,0) As Business,Count(*)  As TotalCount
FROM CRM_MessageSend A
Where A.ReadStatus = 1 {0}
Group by  A.PrecinctID,IsNull(A.BusinessType,0)
Union 
Select -1 As PrecinctID,-1 As Business,Count(*)  As TotalCount
FROM CRM_MessageSend A
Where A.ReadStatus = 1 {0}
) B
Left join CRM_HouseInfo C on B.PrecinctID=C.ID
Left Join System_ParamValue P On P.ParamTypeID='60204006' And P.ParamValue=B.Business
Order By IsNull(C.ID,9999999999),B.Business Desc
", Conditions);
            DataSource.Query(SqlCode, null, tb);

            return tb;

        }

        public DataTable MessageSendStatisticsDetail(string Conditions)
        {

            // A null BusinessType gets a fixed label. TotalCount is the length divided by 70,
            // rounded up: 70 gives 1 and 71 gives 2.
            string SqlCode = @"Select 
Case When A.BusinessType IS NULL Then '群发短信' Else P.ParamValueName End as BusinessName,
A.*,
Case When A.ReadStatus=1 Then '发送成功' Else '发送异常' End As ReadStatusName,
B.UserName as OperateUserName,
Len(A.MessageContent) As MessageContentLength,
Case When Len(A.MessageContent)%70>0 Then 1+Len(A.MessageContent)/70 Else Len(A.MessageContent)/70 End TotalCount,
C.ResName as PrecinctName 
from CRM_MessageSend A
Left Join System_ParamValue P On P.ParamTypeID='60204006' And P.ParamValue=A.BusinessType
                    LEFT JOIN System_Users B ON A.CreateUserID=B.UserID
                    LEFT JOIN CRM_HouseInfo C ON A.PrecinctID=C.ID Where A.ReadStatus = 1 " + Conditions;

            DataTable tb = new DataTable();
            DataSource.Query(SqlCode, null, tb);

            return tb;

        }

        private string GetSendStatisticsWhere(string SendTimeBegin, string SendTimeEnd, string PrecinctID)
        {
            string tempSql = " Where A.ReadStatus = 1 ";

            if (!string.IsNullOrEmpty(SendTimeBegin))
            {
                tempSql += " A.SendTime>=" + SendTimeBegin;
            }
            if (!string.IsNullOrEmpty(SendTimeEnd))
            {
                tempSql += " A.SendTime<=" + SendTimeEnd;
            }
            if (!string.IsNullOrEmpty(PrecinctID))
            {
                tempSql += " A.PrecinctID in (" + PrecinctID + ")";
            }
            return tempSql;
        }
    }
}

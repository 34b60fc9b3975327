/*
 * Applies encrypted recharge codes to one company-wide message quota and reports the quota and
 * recharge history. Pay decrypts a code and checks its age. It then uses queryPayHistory to reject
 * a code that was already used and compares the code's company with Register. If all checks pass,
 * it adds the amount to the quota from getPowerNum and writes a history row and the new
 * MSG_CompanyInfo totals in one batch. The getters read only the first MSG_CompanyInfo row.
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
using COSystemLib.Ado;

namespace MessageLib
{
    public class MessagePay : BusinessBase
    {
        public MessagePay()
            :base("MSG_PayHistory")
        {
        }

        /// <summary>
        /// Condition is pasted after "Where 1=1" and must begin with "And"; null counts as no
        /// filter. Rows come newest first.
        /// </summary>
        public DataTable queryPayHistory(string Condition)
        {
            string SqlCode = @"Select A.*,U.UserName As ActionUserName From MSG_PayHistory A 
 Left Join System_Users U On A.ActionUserID=U.UserID 
 Where 1=1 
"
 + (Condition == null ? string.Empty : Condition)           
+ " Order By A.ID Desc \n";
            DataTable ReturnValue = new DataTable();
            DataSource.Query(SqlCode, null, ReturnValue);
            return ReturnValue;
        }

        /// <summary>
        /// Besides the two commented codes, it returns -20 when the code is already in pay history
        /// and -10 when anything throws. For example, decryption fails, there are fewer than four
        /// fields, or the session has no UserID. Otherwise it returns the Execute code.
        /// </summary>
        public int Pay(string Code)
        {
            try
            {
                string tmpCode = PublicFuction.Decrypt(Code);
                // Fields are separated by '§': index 0 is the company ID, 1 the creation time and
                // 3 the amount. Index 2 is not read.
                string[] tmpArr = tmpCode.Split('§');

                string CompanyID = tmpArr[0];
                DateTime CreateTime = PublicFuction.CNullToDate(tmpArr[1]);
                long PayNum = PublicFuction.CNullToInt64(tmpArr[3]);
                // A code is accepted for 24 hours after its creation time. Created at 10:00, it
                // works until 10:00 the next day.
                if (!(CreateTime.AddDays(1) >= (DateTime.Now))) return -90;//充值码已经过期

                // Quotes are doubled because the code sits inside a SQL string literal.
                if (queryPayHistory(" And A.PayCode='" + Code.Replace("'", "''") + "' \n").Rows.Count > 0)
                {
                    return -20;
                }
                Register reg = new Register();

                if (!reg.CompanyID.Equals(CompanyID)) return -80;//充值码和系统不匹配

             

                // The new quota is the decrypted current quota plus the recharge, e.g. 500 + 200 =
                // 700. It is stored as plain PowerNum and as encrypted PowerCode.
                long powerNum = getPowerNum() + PayNum;

                string powerCode = PublicFuction.Encrypt(powerNum.ToString());

                // The UPDATE has no WHERE, so every MSG_CompanyInfo row changes: PayNum and
                // SysPowerNum grow by the amount and PowerNum is replaced.
                string insertGZ = @"Insert Into MSG_PayHistory(PayCode,PayNum,ActionUserID,PayDate)
Values
('"+Code.Replace("'", "''")+@"',"+PayNum+@","+ System.Web.HttpContext.Current.Session["UserID"].ToString() + @",GetDate()) 
 Update MSG_CompanyInfo 
Set PayNum=PayNum+"+PayNum+@",PowerNum="+powerNum.ToString()+@",PowerCode='"+powerCode+@"',SysPowerNum=SysPowerNum+("+PayNum+@"),LastPayDate=getDate() 

";

                return DataSource.Execute(insertGZ, null).Code;
            }
            catch
            {
                return -10;
            }
        }

        /// <summary>
        /// The quota comes from the encrypted PowerCode, not from PowerNum. With no row it returns
        /// 0.
        /// </summary>
        public long getPowerNum()
        {
            DataTable dt = new DataTable();
            string strSQLText = " Select top 1 * From MSG_CompanyInfo";

             DataSource.Query(strSQLText, null, dt);

             if (dt.Rows.Count > 0)
             {
                 return PublicFuction.CNullToInt64(PublicFuction.Decrypt(dt.Rows[0]["PowerCode"].ToString()));
             }
             else
             {
                 return 0;
             }
        }

        /// <summary>
        /// Unlike getPowerNum, this reads SysPowerNum as stored, with no decryption; it returns 0
        /// when there is no row.
        /// </summary>
        public long getSysPowerNum()
        {
             DataTable dt = new DataTable();
             string strSQLText = " Select top 1 * From MSG_CompanyInfo";

             DataSource.Query(strSQLText, null, dt);

             if (dt.Rows.Count > 0)
             {
                 return PublicFuction.CNullToInt64(dt.Rows[0]["SysPowerNum"].ToString());
             }
             else
             {
                 return 0;
             }
        }

        /// <summary>
        /// Returns the first company row as it is, or an empty table.
        /// </summary>
        public DataTable queryMessageCompanyInfo()
        {
            DataTable dt = new DataTable();
            string strSQLText = " Select top 1 * From MSG_CompanyInfo";

            DataSource.Query(strSQLText, null, dt);

            return dt;     
        }

       
    }
}

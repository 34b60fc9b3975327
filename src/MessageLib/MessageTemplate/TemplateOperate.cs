/*
 * Runs the stored procedure CRM_Template_GetList with the caller's parameter list and returns its
 * result set as a DataTable. The procedure's parameters and columns are defined in the database;
 * nothing here checks or reshapes them.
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
    public class TemplateOperate {
        public DataTable Query(ParameterList paramList) {
            DataTable ReturnValue = new DataTable();
            DataSource.RunProc("CRM_Template_GetList", paramList, ReturnValue);

            return ReturnValue;
        }
    }
}

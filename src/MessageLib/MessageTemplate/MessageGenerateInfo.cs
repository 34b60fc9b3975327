/*
 * Holds seven string values as read/write properties with no logic or validation. Each backing
 * field starts as an empty string, so an unset property reads "" rather than null; a caller can
 * still assign null, and the getter then returns it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace MessageLib.MessageTemplate {
    public class MessageGenerateInfo {
        private string sSalonID = string.Empty;
        private string sPlanID = string.Empty;
        private string sContentType = string.Empty;
        private string sMessageContent = string.Empty;
        private string sTemplateID = string.Empty;
        /// <summary>
        /// MessageFile is only text here; nothing in this class opens or checks a file.
        /// </summary>
        private string sMessageFile = string.Empty;
        private string sBatchID = string.Empty;

        /// <summary>
        /// No setup is needed because each field already has its default.
        /// </summary>
        public MessageGenerateInfo() { }

        public string SalonID {
            get { return sSalonID; }
            set { sSalonID = value; }
        }

        public string PlanID {
            get { return sPlanID; }
            set { sPlanID = value; }
        }

        public string ContentType {
            get { return sContentType; }
            set { sContentType = value; }
        }

        public string MessageContent {
            get { return sMessageContent; }
            set { sMessageContent = value; }
        }

        public string TemplateID {
            get { return sTemplateID; }
            set { sTemplateID = value; }
        }

        public string MessageFile {
            get { return sMessageFile; }
            set { sMessageFile = value; }
        }

        public string BatchID {
            get { return sBatchID; }
            set { sBatchID = value; }
        }
    }
}

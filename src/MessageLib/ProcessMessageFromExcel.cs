/*
 * Turns an uploaded spreadsheet into a message table. ProcessMessage loads the file from a fixed
 * upload folder, checks that it has rows and at least two columns, and then deletes it.
 * ReplaceMessage then fills bracketed placeholders in the second column from columns of the same
 * name, and Distinct drops repeated rows.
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
using System.IO;
using COSystemLib.Tools;

namespace MessageLib {
    public class ProcessMessageFromExcel {
        public ProcessMessageFromExcel() {
        }

        public DataTable ProcessMessage(string FilePath, string FileName) {
            string tmpStr;
            DataTable tmpDt;

            // The check only looks for "xls" anywhere in the name, case-sensitively: "list.xlsx"
            // passes and "LIST.XLS" throws.
            if (FileName.IndexOf("xls") == -1) {
                throw new Exception("上传文件不符合接口规范！");
            }

            tmpStr = FilePath + "\\Upload\\CrmManagement\\MemberManagement\\" + FileName;
            tmpDt = new Excel().Load(tmpStr, string.Empty);
            if (tmpDt.Rows.Count == 0) {
                throw new Exception("上传文件没有发送数据！");
            }
            if (tmpDt.Columns.Count < 2) {
                throw new Exception("上传文件不符合接口规范！");
            }
            // The file is deleted only after every check passes; if a check throws, the upload
            // stays on disk.
            File.Delete(tmpStr);

            tmpDt = Distinct(ReplaceMessage(tmpDt));
            return tmpDt;

        }

        /// <summary>
        /// Column 1 holds the message text. With "Due [Amount]" and an Amount column of 30, the row
        /// becomes "Due 30". Placeholders with no matching column stay as they are, and
        /// AcceptChanges leaves no pending edits.
        /// </summary>
        public DataTable ReplaceMessage(DataTable dt) {
            string Message;
            ArrayList ItemList;
            foreach (DataRow dr in dt.Rows) {
                Message = dr[1].ToString();
                ItemList = GetItemList(Message);
                if (ItemList.Count == 0) continue;
                foreach (string item in ItemList) {
                    if (dt.Columns.IndexOf(item) != -1) {
                        Message = Message.Replace("[" + item + "]", dr[item].ToString());
                    }
                }
                if (!Message.Equals(dr[1].ToString())) {
                    dr[1] = Message;
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// A later '[' restarts the name, so "[a[b]" yields only "b". A ']' with no open bracket is
        /// ignored, and "[]" yields an empty name.
        /// </summary>
        private ArrayList GetItemList(string Message) {
            ArrayList ReturnValue = new ArrayList();
            int StartIndex = -1;
            int EndIndex = -1;

            for (int i = 0; i < Message.Length; i++) {
                if (Message[i] == '[') {
                    StartIndex = i;
                } else if (Message[i] == ']') {
                    EndIndex = i;
                    if (StartIndex > -1) {
                        ReturnValue.Add(Message.Substring(StartIndex + 1, EndIndex - StartIndex - 1));
                        StartIndex = -1;
                        EndIndex = -1;
                    }
                }
            }

            return ReturnValue;
        }

        //  DataTable的DISTINCT方法
        public static DataTable Distinct(DataTable source)
        {
            //返回的数据
            DataTable dt = source.Clone();
            // The hashtable holds a key for each row already copied; the first occurrence is kept
            // and the original order is preserved.
            Hashtable keptRows = new Hashtable();
            dt.BeginLoadData();
            foreach (DataRow dr in source.Rows)
            {
                // Each value is prefixed with its length so value boundaries cannot blur:
                // ("ab","c") gives "2:ab1:c" and ("a","bc") gives "1:a2:bc". A DBNull becomes
                // "0:".
                string rowKey = string.Concat(Array.ConvertAll(dr.ItemArray, v => v.ToString().Length + ":" + v));
                if (keptRows.Contains(rowKey))
                    continue;
                else{
                keptRows.Add(rowKey, rowKey);}

                // Passing true accepts the loaded row, so the result has no pending changes.
                dt.LoadDataRow(dr.ItemArray, true);
            }
            dt.EndLoadData();
            return dt;
        }
    }
}

/*
 * Exercises message sending, the send log, send statistics and purchased message balances against
 * seeded rows. Each test reads back either the tables it wrote or the DataTables the library
 * returns.
 */
using System;
using System.Data;
using COSystemLib;
using MessageLib.MessageTemplate;
using Xunit;

namespace MessageLib.Tests {
    public class MessageTests : Db {
        /// <summary>
        /// The lengths 70 and 71 sit on either side of the point where the expected TotalCount per
        /// message goes from 1 to 2.
        /// </summary>
        static readonly string Length70 = new string('a', 70), Length71 = new string('a', 71);

        [Fact]
        public void SendQueuesEachMessageWithItsSendRow() {
            MessageInfo info = new MessageInfo();
            // Judging by the expected rows, the fourth argument lands in BusinessID and the fifth
            // in BusinessType, with an empty string stored as 0. The last argument becomes
            // OperateUserID.
            Assert.True(info.SendMessage("13900000001", "Zhang", "hello", "", "", 1).Code > 0);
            info.SendMessage("13900000002", "Zhao", "bye", "7", "3", 9);
            // Each SendMessage call writes one CRM_MessageInfo row and one CRM_MessageSend row
            // joined by MessageID; both messages have MessageStatus 0.
            Assert.Equal("1|0|0|0|13900000001|Zhang|1,2|0|3|7|13900000002|Zhao|9", Join(Query(
                "select i.ID, i.MessageStatus, i.BusinessType, s.BusinessID, s.Destination, s.LinkName, s.OperateUserID " +
                "from CRM_MessageInfo i join CRM_MessageSend s on s.MessageID = i.ID order by i.ID"),
                "ID", "MessageStatus", "BusinessType", "BusinessID", "Destination", "LinkName", "OperateUserID"));
        }

        [Fact]
        public void SendLogIsNewestFirstWithOperatorName() {
            MessageInfo info = new MessageInfo();
            info.SendMessage("13900000001", "Zhang", "hello", "", "", 1);
            info.SendMessage("13900000002", "Zhao", "bye", "", "", 9);
            // An empty filter returns the whole log, newest first. Operator 9 matches no user, so
            // its name is empty.
            Assert.Equal("13900000002|,13900000001|Wang", Join(info.SendMessage(""), "Destination", "OperateUserName"));
            // The filter is appended as SQL and uses the log's alias a.
            DataTable log = info.SendMessage(" and a.Destination='13900000001'");
            Assert.Equal("Zhang|hello", Join(log, "LinkName", "MessageContent"));
            // The cast fails unless SendTime comes back as text.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)log.Rows[0]["SendTime"]);
        }

        [Fact]
        public void StatisticsCountSentMessagesPerPrecinctAndBusiness() {
            // The houses get IDs 1 (East) and 2 (West). Business type 3 is named Repair; type 0
            // has no parameter row. The last send row has ReadStatus 0, and one row has no
            // precinct.
            Run("insert into CRM_HouseInfo (HouseName, ResName) values ('East', 'East Court')\n" +
                "insert into CRM_HouseInfo (HouseName, ResName) values ('West', 'West Court')\n" +
                "insert into System_ParamValue (ParamTypeID, ParamValue, ParamValueName) values (60204006, 3, 'Repair')\n" +
                "insert into CRM_MessageSend (PrecinctID, BusinessType, ReadStatus, MessageContent, CreateUserID) values (1, 0, 1, '" + Length70 + "', 1)\n" +
                "insert into CRM_MessageSend (PrecinctID, BusinessType, ReadStatus, MessageContent) values (1, 3, 1, '" + Length71 + "')\n" +
                "insert into CRM_MessageSend (PrecinctID, BusinessType, ReadStatus, MessageContent) values (1, 3, 1, 'b')\n" +
                "insert into CRM_MessageSend (PrecinctID, BusinessType, ReadStatus, MessageContent) values (2, 0, 1, 'c')\n" +
                "insert into CRM_MessageSend (BusinessType, ReadStatus, MessageContent) values (0, 1, 'd')\n" +
                "insert into CRM_MessageSend (PrecinctID, BusinessType, ReadStatus, MessageContent) values (2, 0, 0, 'e')");
            MessageStatistics statistics = new MessageStatistics();
            // Only the five rows with ReadStatus 1 are counted, so the total is 5. Type 0 still
            // gets a fixed name, and the row without a precinct falls under a fixed group listed
            // last before the total. Repair counts two rows even though one is 71 characters long.
            Assert.Equal("East|East|Repair|2,East|East|群发短信|1,West|West|群发短信|1,其他||群发短信|1,总计|||5",
                Join(statistics.MessageSendStatistics(""), "ResName", "HouseName", "BusinessName", "TotalCount"));
            DataTable detail = statistics.MessageSendStatisticsDetail(" order by A.ID");
            // In the detail, the 71-character row has TotalCount 2 and the others 1. The precinct
            // shows the house's ResName, and only the row created by user 1 has an operator name.
            Assert.Equal("70|1|发送成功|East Court|Wang,71|2|发送成功|East Court|,1|1|发送成功|East Court|,1|1|发送成功|West Court|,1|1|发送成功||",
                Join(detail, "MessageContentLength", "TotalCount", "ReadStatusName", "PrecinctName", "OperateUserName"));
        }

        [Fact]
        public void PayHistoryAndBalance() {
            MessagePay pay = new MessagePay();
            // With no company row yet, the balance reads as 0.
            Assert.Equal(0, pay.getPowerNum());
            Run("insert into MSG_PayHistory (PayCode, PayNum, ActionUserID) values ('a', 100, 1)\n" +
                "insert into MSG_PayHistory (PayCode, PayNum, ActionUserID) values ('b', 50, 2)\n" +
                "insert into MSG_PayHistory (PayCode, PayNum, ActionUserID) values ('c', 200, 1)\n" +
                "insert into MSG_CompanyInfo (PayNum, PowerNum, PowerCode, SysPowerNum) values (350, 120, '" + PublicFuction.Encrypt("120") + "', 300)");
            // The filter keeps PayNum of 100 or more, newest first; c and a were both paid by user
            // 1.
            Assert.Equal("c|Wang,a|Wang", Join(pay.queryPayHistory(" and A.PayNum >= 100"), "PayCode", "ActionUserName"));
            Assert.Equal(120, pay.getPowerNum());
            Assert.Equal(300, pay.getSysPowerNum());
            Assert.Equal("350", Join(pay.queryMessageCompanyInfo(), "PayNum"));
        }

        // No code passes the purchase check here; each refusal writes nothing.
        [Fact]
        public void PayRefusesUnreadableExpiredUsedAndForeignCodes() {
            MessagePay pay = new MessagePay();
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), used = PublicFuction.Encrypt("C1§" + now + "§x§100");
            Run("insert into MSG_PayHistory (PayCode, PayNum) values ('" + used + "', 100)");
            // The codes give different results: text that cannot be decrypted gives -10, an old
            // time gives -90, and the stored code gives -20. A fresh code that differs from the
            // used one only in its last field gives -80.
            Assert.Equal(-10, pay.Pay("not a code"));
            Assert.Equal(-90, pay.Pay(PublicFuction.Encrypt("C1§2020-01-01 00:00:00§x§100")));
            Assert.Equal(-20, pay.Pay(used));
            Assert.Equal(-80, pay.Pay(PublicFuction.Encrypt("C1§" + now + "§x§50")));
            // Only the seeded row remains.
            Assert.Equal(1, Query("select * from MSG_PayHistory").Rows.Count);
        }
    }
}

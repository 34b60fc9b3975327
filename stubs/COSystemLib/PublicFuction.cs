// Stand-in for COSystemLib's helpers (the maker's framework, not in this repository):
// conversions, a reversible cipher, the installation's registration, rights and the business base class.
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace COSystemLib {
    public static class PublicFuction {
        static readonly byte[] Key = Encoding.ASCII.GetBytes("COSystemLib stand-in cipher key!");

        public static long CNullToInt64(object Value) {
            return Value == null || Value is DBNull || Value.ToString().Trim() == "" ? 0 : Convert.ToInt64(Value);
        }

        public static DateTime CNullToDate(object Value) {
            return Value == null || Value is DBNull || Value.ToString().Trim() == "" ? DateTime.MinValue : Convert.ToDateTime(Value);
        }

        public static string Encrypt(string Value) {
            return Convert.ToBase64String(Transform(true, Encoding.UTF8.GetBytes(Value)));
        }

        // Throws on anything that Encrypt did not make.
        public static string Decrypt(string Value) {
            string text = Encoding.UTF8.GetString(Transform(false, Convert.FromBase64String(Value)));
            if (Encrypt(text) != Value) {
                throw new CryptographicException("Not an encrypted value.");
            }
            return text;
        }

        static byte[] Transform(bool encrypt, byte[] data) {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(Key, new byte[16]) : aes.CreateDecryptor(Key, new byte[16])) {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }

    // No registration can be had here: CompanyID holds '§', which no field of a recharge code (split on '§') can,
    // so no code matches this installation.
    public class Register {
        public string CompanyID {
            get { return "§"; }
        }
    }

    public class SystemUtil {
        // Grants are kept in the stand-in's table System_UserRight (stubs/sqlserver.sql).
        public bool IsGranted(string UserID, string RightID) {
            DataTable rights = new DataTable();
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", SqlDbType.VarChar, 0, UserID);
            paramList.addParameter("@RightID", SqlDbType.VarChar, 0, RightID);
            ReturnCode result = DataSource.Query("select RightID from System_UserRight where UserID = @UserID and RightID = @RightID", paramList, rights);
            if (result.Code <= 0) {
                throw new Exception(result.Summary);
            }
            return rights.Rows.Count > 0;
        }
    }
}

namespace COSystemLib.Base {
    public class BusinessBase {
        protected string TableName;

        public BusinessBase(string TableName) {
            this.TableName = TableName;
        }
    }
}

/*
 * Writes timestamped, pipe-separated lines to log files and decrypts Triple DES text. ErrorLog and
 * LogWriter both go through Append, which differ only in target file name and field order. Append
 * works out the Logs folder under the application root on each call and appends one line per
 * entry. DecryptTDES turns Base64 text into a UTF-8 string using a key derived from a passphrase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace FT.GenericBL
{
    public static class ErrorLog
    {
        public static void WriteLog(string page, string eventName, string message)
        {
            Append("ErrorLog.log", page + " | " + eventName + " | " + message);
        }

        internal static void Append(string fileName, string line)
        {
            string logDir = Path.Combine(HttpRuntime.AppDomainAppPath, "Logs");
            // CreateDirectory does nothing when the folder already exists, so calling it on every
            // write is fine.
            Directory.CreateDirectory(logDir);
            File.AppendAllText(Path.Combine(logDir, fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + line + Environment.NewLine);
        }
    }

    public static class LogWriter
    {
        public static void WriteLog(string page, string method, string message, string module)
        {
            ErrorLog.Append("LogWriter.log", module + " | " + page + " | " + method + " | " + message);
        }
    }

    public static class CommonMethods
    {
        public static string DecryptTDES(string cipherText, string key)
        {
            // Throws FormatException when the input is not valid Base64.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (MD5 md5 = MD5.Create())
            using (TripleDES tdes = TripleDES.Create())
            {
                // MD5 yields 16 bytes, so Triple DES runs with a two-part key.
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = tdes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
                }
            }
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using ZALRELIN.AppData.Device;

namespace ZALRELIN.AppData.Common
{
    /// <summary>
    /// Hash helpers; string results are hex digests.
    /// </summary>
    public static class HashHelper
    {
        /// <summary>
        /// 获取备份文件名。
        /// </summary>
        /// <param name="BackupType">备份类型。</param>
        /// <param name="DevPath">设备中的路径。</param>
        /// <returns>返回备份文件名。</returns>
        public static string GetHashFileName(string BackupType, string DevPath)
        {
            string sRet = string.Empty;
            try
            {
                string strSrc = BackupType + "-" + DevPath;

                SHA1CryptoServiceProvider objSHA1 = new SHA1CryptoServiceProvider();
                StringBuilder sb = new StringBuilder();

                byte[] bufftmp = System.Text.Encoding.UTF8.GetBytes(strSrc);
                byte[] buffer = objSHA1.ComputeHash(bufftmp);

                for (int i = 0; i < buffer.Length; i++)
                {
                    //如果是16进制的X,那么这将是大写的,但这次要的是小写,故用x
                    sb.Append(buffer[i].ToString("x2"));
                }

                sRet = sb.ToString();
            }
            catch (Exception objException)
            {
                Loger.WriteLine("GetHashFileName failed: " + objException.Message, LogerLevel.Error);

                sRet = string.Empty;
            }

            return sRet;
        }
        
        /// <summary>
        /// Compute 128-bit MD5 hash with byte array input.
        /// </summary>
        /// <param name="buffer">A Byte array to calculate hash from.</param>
        /// <returns>Byte array hash value.</returns>
        public static byte[] ComputeMD5(byte[] buffer)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(buffer);
            }
        }

        public static byte[] ComputeMD5(Stream stream)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(stream);
            }
        }

        
        /// <summary>
        /// Uppercase hex MD5 of the UTF-8 bytes; 32 characters.
        /// </summary>
        public static string ComputeUTF8StrMD5(string value)
        {
            return ComputeMD5(value, Encoding.UTF8, true);
        }

        /// <summary>
        /// Compute 128-bit MD5 hash with string input.
        /// </summary>
        /// <param name="value">A string to calculate hash from.</param>
        /// <param name="encoding">Encoding of the string.</param>
        /// <param name="upperCase">If true hash hex string uses uppercase.</param>
        /// <returns>Hex representation of MD5 hash value on string.</returns>
        public static string ComputeMD5(string value, Encoding encoding, bool upperCase)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] buffer = encoding.GetBytes(value);
                return ByteArrayHelper.ToHexString(md5.ComputeHash(buffer), upperCase);
            }
        }

        /// <summary>
        /// Compute 128-bit MD5 hash with file input.
        /// </summary>
        /// <param name="fileName">Input file to calculate hash from.</param>
        /// <returns>Hex representation of MD5 hash value on the file.</returns>
        public static string ComputeFileMD5(string fileName, bool upperCase)
        {
            // FileShare.ReadWrite lets the file be hashed while another process still has it open
            // for writing.
            using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (MD5 md5 = MD5.Create())
                {
                    return ByteArrayHelper.ToHexString(md5.ComputeHash(fileStream), upperCase);
                }
            }
        }

        /// <summary>
        /// Compute 160-bit SHA-1 hash with file input.
        /// </summary>
        /// <param name="fileName">Input file to calculate SHA-1 hash from.</param>
        /// <param name="upperCase">If true hash hex string uses uppercase.</param>
        /// <returns>Hex representation of SHA-1 hash value on the file.</returns>
        public static string ComputeFileSHA1(string fileName, bool upperCase)
        {
            // The file is opened with FileShare.ReadWrite so a file held open elsewhere can still
            // be hashed.
            using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (SHA1Managed sha1 = new SHA1Managed()) // in FCL 1.1 only Managed class is available
                {
                    return ByteArrayHelper.ToHexString(sha1.ComputeHash(fileStream), upperCase);
                }
            }
        }

        /// <summary>
        /// Compute 160-bit SHA-1 hash with string input.
        /// </summary>
        /// <param name="value">A string to calculate SHA-1 hash from.</param>
        /// <param name="encoding">Encoding of the string.</param>
        /// <param name="upperCase">If true hash hex string uses uppercase.</param>
        /// <returns>Hex representation of SHA-1 hash value on string.</returns>
        public static string ComputeSHA1(string value, Encoding encoding, bool upperCase)
        {
            // The string is encoded with the given encoding first, so the same text hashes
            // differently under different encodings.
            using (SHA1Managed sha1 = new SHA1Managed()) // in FCL 1.1 only Managed class is available
            {
                return ByteArrayHelper.ToHexString(sha1.ComputeHash(encoding.GetBytes(value)), upperCase);
            }
        }
    }
}

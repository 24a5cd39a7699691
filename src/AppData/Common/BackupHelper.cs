/*
 * Supports locating backed-up files. It offers a byte-sequence search, a backup file name built as
 * the lowercase SHA-1 hex of "type-devicePath", and a lookup that tries the backup folder first
 * and then a subfolder named after the key's first two characters. The methods share no state.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using ZALRELIN.AppData.Device;

namespace ZALRELIN.AppData.Common
{
    public class BackupHelper
    {
        /// <summary>
        /// 查找第一次出现而数组的位置.
        /// </summary>
        /// <param name="array">要查找的序列.</param>
        /// <param name="array2">要查找的匹配.</param>
        /// <param name="startindex">开始查找的索引.</param>
        /// <returns>返回匹配第一次出现的位置,如果没有找到符合,-1为返回.</returns>
        public static int FindIndex(byte[] array, byte[] array2, int startindex)
        {
            // This is a plain scan: at each start i the inner loop counts matching bytes, and a
            // full count is a hit. For example, array {1,2,3,2,3} with array2 {2,3} and start 0
            // gives 1. An empty array2 matches at startindex itself.
            for (int i = startindex; i < array.Length; i++)
            {
                // The loop stops once the pattern would run past the end, so the inner loop never
                // reads out of range.
                if (i + array2.Length > array.Length)
                {
                    break;
                }

                int j = 0;
                for (; j < array2.Length; j++)
                {
                    if (array[i + j] != array2[j])
                        break;
                }

                if (j == array2.Length)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// 获取备份文件名。
        /// </summary>
        /// <param name="BackupType">备份类型。</param>
        /// <param name="DevPath">设备中的路径。</param>
        /// <returns>返回备份文件名。</returns>
        public static string GetBackupFileName(string BackupType, string DevPath)
        {
            string sRet = string.Empty;
            try
            {
                // For example, type "A" and path "/p" hash the UTF-8 bytes of "A-/p". Any
                // exception is logged and gives an empty name.
                string strSrc = BackupType + "-" + DevPath;

                SHA1CryptoServiceProvider objSHA1 = new SHA1CryptoServiceProvider();
                StringBuilder sb = new StringBuilder();

                byte[] bufftmp = System.Text.Encoding.UTF8.GetBytes(strSrc);
                byte[] buffer = objSHA1.ComputeHash(bufftmp);

                // SHA-1 gives 20 bytes, so the name is 40 lowercase hex characters. "x2" pads each
                // byte, so 0x0A becomes "0a".
                for (int i = 0; i < buffer.Length; i++)
                {
                    //如果是16进制的X,那么这将是大写的,但这次要的是小写,故用x
                    sb.Append(buffer[i].ToString("x2"));
                }

                sRet = sb.ToString();
            }
            catch (Exception objException)
            {
                Loger.WriteLine("GetBackupFileName failed: " + objException.Message, LogerLevel.Error);

                sRet = string.Empty;
            }

            return sRet;
        }

        public static string GetLocalPath(string backuppath, string key)
        {
            string filePath = Path.Combine(backuppath, key);
            if (!File.Exists(filePath))
            {
                // A key shorter than two characters makes Substring throw here. If neither
                // location holds the file, the result is an empty string.
                string folderName = key.Substring(0, 2);
                filePath = PathUtils.Combine(backuppath, folderName, key);
                if (!File.Exists(filePath))
                {
                    filePath = string.Empty;
                }
            }
            return filePath;
        }
    }
}

/*
 * Path helpers built on System.IO.Path. They compare paths that differ only by a trailing
 * separator, join several parts, take a path relative to a root, strip characters the platform
 * rejects from names and paths, create an empty temporary file, and match file extensions against
 * a list. The root-directory and extension-joining calls are passed on to UnixPath, which splits
 * on '/'. CharInArray is shared with UnixPath's replacement methods. No state is kept between
 * calls.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace ZALRELIN.AppData.Common
{
    /// <summary>
    /// 用于对路径进行处理。
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// Compare two paths whether or not they equals including directory
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static bool PathEqual(string path1, string path2)
        {
            // Null or empty on either side is never equal, not even when both are empty.
            if (!string.IsNullOrEmpty(path1) && !string.IsNullOrEmpty(path2))
            {
                // An exact match ignoring case wins first. Otherwise the paths can still count as
                // equal only if they differ by exactly one trailing separator.
                if (string.Equals(path1, path2, StringComparison.CurrentCultureIgnoreCase)) return true;

                int iLength = path1.Length - path2.Length;
                // Example on Windows: path1 "C:\a\" and path2 "C:\a" differ by 1, and path1 ends
                // in the separator. So the first 4 characters are compared with a case-sensitive
                // comparison, and the result is true.
                if (iLength == 1) //add path2 directory end
                {
                    if (path1[path1.Length - 1] == Path.DirectorySeparatorChar)
                        return (string.Compare(path1, 0, path2, 0, path2.Length) == 0);
                }
                else if (iLength == -1) //delete path2 directory end
                {
                    // This is the mirror case, where path2 carries the extra trailing separator.
                    if (path2[path2.Length - 1] == Path.DirectorySeparatorChar)
                        return (string.Compare(path1, 0, path2, 0, path1.Length) == 0);
                }
            }

            return false;
        }

        #region 合并路径
        /// <summary>
        /// 合并两个路径。
        /// </summary>
        /// <param name="path1">第1个路径</param>
        /// <param name="path2">第2个路径</param>
        /// <returns>合并后的路径。</returns>
        public static string Combine(string path1, string path2)
        {
            // This passes straight through to Path.Combine, so a rooted second part replaces the
            // first. On Windows, "a" and "\b" give "\b".
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// 合并三个路径。
        /// </summary>
        /// <param name="path1">第1个路径</param>
        /// <param name="path2">第2个路径</param>
        /// <param name="path3">第3个路径</param>
        /// <returns>合并后的路径。</returns>
        public static string Combine(string path1, string path2, string path3)
        {
            // The parts are folded from the left, and any rooted later part discards everything
            // before it.
            return Path.Combine(Path.Combine(path1, path2), path3);
        }

        /// <summary>
        /// 合并四个路径。
        /// </summary>
        /// <param name="path1">第1个路径</param>
        /// <param name="path2">第2个路径</param>
        /// <param name="path3">第3个路径</param>
        /// <param name="path4">第4个路径</param>
        /// <returns>合并后的路径。</returns>
        public static string Combine(string path1, string path2, string path3, string path4)
        {
            return Path.Combine(Path.Combine(Path.Combine(path1, path2), path3), path4);
        }

        public static string Combine(string path1, string path2, string path3, string path4, string path5)
        {
            return Path.Combine(Path.Combine(Path.Combine(Path.Combine(path1, path2), path3), path4), path5);
        }

        /// <summary>
        /// 合并全部路径。
        /// </summary>
        /// <param name="paths">路径序列。</param>
        /// <returns>合并后的路径。</returns>
        public static string Combine(params string[] paths)
        {
            // An empty array gives an empty string, and a single element is returned as is. A null
            // array throws when Length is read.
            if (paths.Length > 0)
            {
                string path = paths[0];
                for (int i = 1; i < paths.Length; ++i)
                {
                    path = Path.Combine(path, paths[i]);
                }

                return path;
            }

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 获取子路径相当于主路径的路径名。
        /// </summary>
        /// <param name="rootPath">主路径。</param>
        /// <param name="subPath">子路径。</param>
        /// <returns></returns>
        public static string GetSubDirectoryName(string rootPath, string subPath)
        {
            if (!string.IsNullOrEmpty(rootPath) && !string.IsNullOrEmpty(subPath))
            {
                // This is an ordinal, case-insensitive prefix test. A path outside the root falls
                // through and comes back unchanged.
                if (subPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                {
                    if (subPath.Length > (rootPath.Length + 1)) //"/abc/def" => "/abc", "def"
                    {
                        char ch = subPath[rootPath.Length];

                        if (ch == Path.DirectorySeparatorChar || ch == Path.AltDirectorySeparatorChar)
                        {
                            // Root "/abc" and sub "/abc/def/g" give "def/g". Separators are
                            // rewritten to Path.DirectorySeparatorChar, so on Windows the result
                            // is "def\g".
                            return subPath.Substring(rootPath.Length + 1).Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                        }
                        else
                        {
                            // A match that does not end on a separator is a sibling, not a sub
                            // path: root "/abc" and sub "/abcd/e" give "/abcd/e" back.
                            return subPath;
                        }
                    }
                    else //equals "/abc", "/abc"
                    {
                        // Covers sub equal to root and sub equal to root plus a trailing
                        // separator; root plus another character is a sibling.
                        char ch = subPath.Length > rootPath.Length ? subPath[rootPath.Length] : Path.DirectorySeparatorChar;
                        if (ch == Path.DirectorySeparatorChar || ch == Path.AltDirectorySeparatorChar)
                        {
                            // Here the sub path is the root itself or the root plus one separator,
                            // so nothing is left below the root.
                            return string.Empty;
                        }
                    }
                }
            }

            // This is reached for null or empty arguments, for paths not under the root, and for
            // the short sibling case, such as root "/abc" with sub "/abcd".
            return subPath;
        }

        /// <summary>
        /// 取得根目录名称。
        /// </summary>
        /// <param name="path">路径。</param>
        /// <returns>返回根目录名称。</returns>
        public static string GetRootDirectoryName(string path)
        {
            // UnixPath splits on '/' only. "/x/y" gives "/", "Documents/Readme.txt" gives
            // "Documents", and a path with no '/' gives an empty string.
            return UnixPath.GetRootDirectoryName(path);
        }

        /// <summary>
        /// 判断文件名是否有无效字符。
        /// </summary>
        /// <param name="fileName">文件名。</param>
        /// <returns>如果为null或有任何无效字符则返回true，否则返回false。</returns>
        public static bool IsInvalidFileName(string fileName)
        {
            // Null counts as invalid. An empty string has no characters, so it is valid.
            return fileName == null || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        }


        /// <summary>
        /// 验证文件名路径是否存在风险，debug时使用工具转成gb2312后，会将包含的特殊unicode字符replace成‘？’
        /// </summary>
        /// <param name="fileName">文件名。</param>
        /// <returns>如果有任何无效字符则返回true，否则返回false。</returns>
        public static bool CheckFileNameHasRisk(string fileName)
        {
            // The name is turned into Unicode bytes, converted into Encoding.Default and read
            // back. The method relies on characters that encoding cannot hold coming back as '?'.
            // So a name that already contains '?' also returns true, and a null name throws in
            // GetBytes.
            return System.Text.Encoding.Default.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.Default, System.Text.Encoding.Unicode.GetBytes(fileName))).IndexOf('?') >= 0;
        }

        /// <summary>
        /// 替换文件名中的无效字符。
        /// </summary>
        /// <param name="fileName">文件名。</param>
        /// <param name="replaceChar">用于替换的字符。</param>
        /// <returns>返回替换后的文件名。</returns>
        public static string ReplaceFileNameInvalidChars(string fileName, char replaceChar)
        {
            // Null gives an empty string rather than an exception, while IsInvalidFileName reports
            // null as invalid.
            if (fileName == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder(fileName.Length);

            char[] charsInvalidFiles = Path.GetInvalidFileNameChars();
            // These characters are added on top of the platform list, so they are replaced on
            // every platform. Each match is swapped one for one, keeping the length; with '_',
            // "a:b*c.txt" becomes "a_b_c.txt".
            char[] charsInvalidOther = new char[] { '*', '?', ':', '�', '\uFFFE', '\uFFFF' };//考虑上面两个特殊值被当作":"的情况，将这两个加入

            for (int i = 0; i < fileName.Length; ++i)
            {
                char ch = fileName[i];

                if (CharInArray(ch, charsInvalidFiles) || CharInArray(ch, charsInvalidOther))
                {
                    sb.Append(replaceChar);
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }
        /// <summary>
        /// 替换文件名中的无效字符。
        /// </summary>
        /// <param name="fileName">文件名。</param>
        /// <returns>返回替换后的文件名。</returns>
        public static string ReplaceFileNameInvalidChars(string fileName)
        {
            // The default replacement character is a space.
            return PathUtils.ReplaceFileNameInvalidChars(fileName, ' ');
        }

        public static string ReplacePathInvalidChars(string filePath, char replaceChar)
        {
            if (filePath == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder(filePath.Length);

            // Separators are in neither list, so they survive. ':' is in the list, so with '_' as
            // the replacement, "C:\dir" comes back as "C_\dir".
            char[] charsInvalidPaths = Path.GetInvalidPathChars();
            char[] charsInvalidOther = new char[] { '*', '?', ':', '�', '\uFFFE', '\uFFFF' };//考虑上面两个特殊值被当作":"的情况，将这两个加入

            for (int i = 0; i < filePath.Length; ++i)
            {
                char ch = filePath[i];

                if (CharInArray(ch, charsInvalidPaths) || CharInArray(ch, charsInvalidOther))
                {
                    sb.Append(replaceChar);
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// This is a linear search, and UnixPath's replacement methods use it too.
        /// </summary>
        internal static bool CharInArray(char ch, char[] array)
        {
            foreach (char c in array)
            {
                if (ch == c)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 获取临时文件名。
        /// </summary>
        /// <param name="prefix">文件名前缀。</param>
        /// <param name="extension">文件扩展名。</param>
        /// <param name="directory">目录。</param>
        /// <returns>返回临时文件名。</returns>
        public static string GetTempFileName(string prefix, string extension, string directory)
        {
            string ret = string.Empty;
            // A null or empty directory falls back to the system temp folder. Any missing
            // directory is created.
            if (string.IsNullOrEmpty(directory))
            {
                directory = Path.GetTempPath();
            }

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // A new GUID after the prefix keeps names distinct between calls. ChangeExtension then
            // adds the extension, putting a dot in front if it has none.
            ret = prefix + Guid.NewGuid().ToString();
            ret = Path.ChangeExtension(ret, extension);
            ret = Path.Combine(directory, ret);

            // The empty file is created at once, so the returned path already exists on disk when
            // the method returns.
            using (FileStream s = new FileInfo(ret).Create())
            {
                s.Close();
            }
            return ret;
        }

        /// <summary>
        /// 判断文件是否支持
        /// 不区分大小
        /// </summary>
        /// <param name="supportExtensions">文件的扩展名（统一小写）。</param>
        /// <param name="fileName">文件名称。</param>
        /// <returns>返回bool</returns>
        public static bool IsSupportFile(string[] supportExtensions, string fileName)
        {
            // A null list means every file is supported.
            if (null != supportExtensions)
            {
                string extension = UnixPath.GetExtension(fileName);
                // "photo.JPG" gives ".JPG" and then "jpg". A name without an extension gives "",
                // which only a "*" or an empty entry matches.
                extension = extension.TrimStart(new char[] { '.' }).ToLower();
                return Array.Exists(supportExtensions, item => IsMatch(item, extension));
            }

            return true;
        }

        private static bool IsMatch(string pattern, string exten)
        {
            if (pattern == "*")
                return true;

            // The comparison is culture-aware and case-insensitive, and a "*" entry accepts any
            // extension.
            return string.Equals(pattern, exten, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// 判断文件是否支持
        /// 不区分大小写,需要显式传入".jpg" 或 "jpg"
        /// </summary>
        /// <param name="supportExtensions">文件的扩展名（统一小写）。</param>
        /// <param name="fileNameExtension">文件扩展名。</param>
        /// <returns>返回bool</returns>
        public static bool IsSupportFileEx(string[] supportExtensions, string fileNameExtension)
        {
            // The argument is not trimmed here, so ".jpg" matches only a ".jpg" entry, not "jpg".
            // A null list throws from Array.Exists instead of meaning all files.
            return Array.Exists(supportExtensions, item => IsMatch(item, fileNameExtension));
        }

        public static string CombineExtension(string fileName, string extension)
        {
            // UnixPath inserts a dot only when the extension is non-empty and lacks one, so "a"
            // and "txt" give "a.txt". A null path gives null, and an empty path or a null
            // extension returns the path unchanged.
            return UnixPath.CombineExtension(fileName, extension);
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.IO;

namespace ZALRELIN.AppData.Common
{
    /// <summary>
    /// 路径名的.Net实现。
    /// <remarks>
    ///     提供该类以返回“UNIX风格”的路径名。
    /// </remarks>
    /// </summary>
    public static class UnixPath
    {
        /// <summary>
        /// Specifies a platform-specific character used to separate directory levels in a path string that reflects a hierarchical file system organization.
        /// </summary>
        public static readonly char DirectorySeparatorChar = '/';

        /// <summary>
        /// Specifies an alternate platform-specific character used to separate directory levels in a path string that reflects a hierarchical file system organization.
        /// </summary>

        public static readonly char AltDirectorySeparatorChar = '\\';

        /// <summary>
        /// Specifies a platform-specific volume separator character.
        /// </summary>

        public static readonly char VolumeSeparatorChar = ':';

        /// <summary>
        /// Specifies a platform-specific character used to separate path strings in environment variables.
        /// </summary>

        public static readonly char PathSeparator = ':';

        #region 文件名处理
        /// <summary>
        /// 返回指定路径字符串的文件名和扩展名。
        /// </summary>
        /// <param name="path">要从中获取文件名和扩展名的路径字符串。</param>
        /// <returns>
        /// 一段长度为零的字符串（如果 path 的最后一个字符是目录或卷分隔符）；
        /// 否则为一个包含指定的路径中的文件名和扩展名的字符串。
        /// 如果 path 为 null，则返回 null。
        /// </returns>
        public static string GetFileName(string path)
        {
            // Splits on '/', '\' and ':'; with no separator the whole string is returned.
            if (path != null)
            {
                CheckInvalidPathChars(path);
                int length = path.Length;
                int index = length;
                while (--index >= 0)
                {
                    char ch = path[index];
                    if (ch == DirectorySeparatorChar || ch == AltDirectorySeparatorChar || ch == VolumeSeparatorChar)
                        return path.Substring(index + 1, length - index - 1);
                }
            }

            return path;
        }

        /// <summary>
        /// 返回不具有扩展名的指定路径字符串的文件名。
        /// </summary>
        /// <param name="path">要从中返回文件名的路径的字符串。</param>
        /// <returns>表示 path 的字符串，它没有扩展名。</returns>
        public static string GetFileNameWithoutExtension(string path)
        {
            path = GetFileName(path);
            if (path == null)
                return null;
            // Uses the last dot, so "a.tar.gz" gives "a.tar" and ".hidden" gives an empty string.
            int length = path.LastIndexOf('.');
            if (length == -1)
                return path;
            else
                return path.Substring(0, length);
        }

        /// <summary>
        /// Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="path">The path of a file or directory.</param>
        /// <returns>Directory information for path, or null if path denotes a root directory or is null. Returns Empty if path does not contain directory information.</returns>
        public static string GetDirectoryName(string path)
        {
            if (path != null)
            {
                CheckInvalidPathChars(path);
                int rootLength = GetRootLength(path);

                // A path no longer than its root returns null.
                if (path.Length > rootLength)
                {
                    int length = path.Length;
                    if (length == rootLength)
                        return null;

                    // Walks back to the last separator past the root; if none, the result is the
                    // root itself, e.g. "a" gives "" and "/a" gives "/".
                    while (length > rootLength && path[--length] != DirectorySeparatorChar && path[length] != AltDirectorySeparatorChar)
                        ;

                    return path.Substring(0, length);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the directory root name for the specified path string.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Root Directory Eg:"Documents" return for "Documents/Readme.txt".</returns>
        public static string GetRootDirectoryName(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Any path starting with "/" has root "/".
                if (path.StartsWith("/"))
                    return "/";

                int index = path.IndexOf(DirectorySeparatorChar);
                // A path without '/', or starting with it, gives an empty string; '\' is not
                // treated as a separator here.
                if (index > 0)
                    return path.Substring(0, index);
            }

            return string.Empty;
        }

        /// <summary>
        /// 判断给出的<paramref name="path"/>是否是绝对路径。
        /// </summary>
        /// <param name="path"></param>
        /// <returns>如果 path 包含根目录，则为 true；否则为 false。 如果path为null，则返回为false。</returns>
        public static bool IsPathRooted(string path)
        {
            if (path != null)
            {
                CheckInvalidPathChars(path);
                int length = path.Length;
                // A leading separator or a colon in the second position counts as rooted.
                if ((length >= 1 && (path[0] == DirectorySeparatorChar || path[0] == AltDirectorySeparatorChar)) ||
                    (length >= 2 && path[1] == VolumeSeparatorChar))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 获取 path 的根目录信息。
        /// </summary>
        /// <param name="path">获得根目录信息的路径。</param>
        /// <returns>返回 path 的根目录，如 "c:\"，或 null。 如果 path 为 null，则返回 null；如果 path 不包含根目录信息，则为空。</returns>
        public static string GetPathRoot(string path)
        {
            if (path == null)
                return null;
            return path.Substring(0, GetRootLength(path));
        }

        internal static int GetRootLength(string path)
        {
            CheckInvalidPathChars(path);
            int i = 0;
            int length = path.Length;

            if (length >= 1 && IsDirectorySeparator(path[0]))
            {
                // handles UNC names and directories off current drive's root.
                i = 1;
                // A double leading separator is treated as a UNC-style root, e.g.
                // "//server/share/x" has root "//server/share".
                if (length >= 2 && IsDirectorySeparator(path[1]))
                {
                    i = 2;
                    int n = 2;
                    while (i < length && ((path[i] != DirectorySeparatorChar && path[i] != AltDirectorySeparatorChar) || --n > 0)) i++;
                }

                return i;
            }

            // Drive form, e.g. "C:" is length 2 and "C:/" is length 3.
            if (length >= 2 && path[1] == VolumeSeparatorChar)
            {
                // handles A:\foo.
                i = 2;
                if (length >= 3 && IsDirectorySeparator(path[2])) i++;
            }

            return i;
        }

        internal static bool IsDirectorySeparator(char c)
        {
            return c == DirectorySeparatorChar || c == AltDirectorySeparatorChar;
        }

        /// <summary>
        /// 返回指定路径字符串的扩展名（前面没有-'.'）。
        /// </summary>
        /// <param name="path">要从中获取扩展名的路径字符串。</param>
        /// <returns>返回指定的路径字符串的扩展名（不带“.”）；
        /// 如果 path 为 null，则为 GetExtensionWithoutDot 方法返回 null；
        /// 如果 path 不包含扩展名信息，则为 Empty。
        /// </returns>
        /// <remarks>因为Path.GetExtension()方法返回的Extension带有一个'.'，所以命名为读的清楚些</remarks>
        public static string GetExtensionWithoutDot(string path)
        {
            string ext = GetExtension(path);
            if (ext != null)
                return ext.TrimStart('.');
            return null;
        }

        /// <summary>
        /// 返回指定路径字符串的扩展名。
        /// </summary>
        /// <param name="path">要从中获取扩展名的路径字符串。</param>
        /// <returns>返回指定的路径字符串的扩展名；如果 path 为 null，则为 GetExtension 方法返回 null；如果 path 不包含扩展名信息，则为 Empty。</returns>
        public static string GetExtension(string path)
        {
            if (path == null)
                return null;

            CheckInvalidPathChars(path);
            int length = path.Length;
            int index = length;
            while (--index >= 0)
            {
                char ch = path[index];
                // Returns the dot with the extension; a trailing dot gives empty.
                if (ch == '.')
                {
                    if (index != length - 1)
                        return path.Substring(index, length - index);
                    return string.Empty;
                }
                // A dot before the last separator belongs to a directory, so the search stops.
                if (ch == DirectorySeparatorChar || ch == AltDirectorySeparatorChar || ch == VolumeSeparatorChar)
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// 更改指定路径字符串的文件名的扩展名。
        /// </summary>
        /// <param name="path">文件路径和信息。</param>
        /// <param name="extension">新的扩展名。</param>
        /// <returns>返回增加了新的扩展名的文件名。</returns>
        public static string ChangeExtension(string path, string extension)
        {
            if (path == null) return null;

            CheckInvalidPathChars(path);
            string s = path;
            int length = path.Length;
            int index = length;
            while (--index >= 0)
            {
                char ch = path[index];
                if (ch == '.')
                {
                    s = path.Substring(0, index);
                    break;
                }
                if (ch == DirectorySeparatorChar || ch == AltDirectorySeparatorChar || ch == VolumeSeparatorChar)
                    break;
            }

            // A null extension removes the existing one; an empty path is returned without adding
            // anything.
            if (extension == null || path.Length == 0)
                return s;

            // An empty extension still gets a dot appended, e.g. ("a.txt", "") gives "a.".
            if (extension.Length == 0 || extension[0] != '.')
                s += ".";
            return s + extension;
        }

        ///<summary>
        ///连接分隔文件名和扩展名。
        ///</summary>
        ///<param name="path">文件名</param>
        ///<param name="extension">扩展名。</param>
        ///<returns>连接后的文件名
        /// 如果 extension 仅由句点（“.”）或 path 仅由空字符串 (""") 组成，则原来的文件名和扩展名会按原样连接 。
        /// 如果 extension 仅为 null，则返回 path。
        /// 如果 path 为 null，则返回 null。
        ///</returns>
        public static string CombineExtension(string path, string extension)
        {
            if (path == null) return null;

            // Unlike ChangeExtension, any existing extension is kept: ("a.txt","log") gives
            // "a.txt.log".
            if (extension == null || path.Length == 0)
                return path;

            // An empty extension adds nothing, so the path comes back unchanged.
            if (extension.Length > 0 && extension[0] != '.')
                path += ".";

            return path + extension;
        }

        /// <summary>
        /// 获取path是否具有扩展名。
        /// </summary>
        /// <param name="path">要搜索扩展名的路径。</param>
        /// <returns>如果path具有扩展名，则为true；如果path为null或不具有扩展名，则为false。</returns>
        public static bool HasExtension(string path)
        {
            if (path != null)
            {
                CheckInvalidPathChars(path);
                int i = path.Length;
                while (--i >= 0)
                {
                    char ch = path[i];
                    if (ch == '.')
                    {
                        // A trailing dot does not count as an extension.
                        return (i != path.Length - 1);
                    }

                    if (ch == DirectorySeparatorChar || ch == AltDirectorySeparatorChar || ch == VolumeSeparatorChar)
                        break;
                }
            }

            return false;
        }
        #endregion

        #region 路径合并
        /// <summary>
        /// 合并两个字符串，以形成路径。
        /// </summary>
        /// <param name="path"></param>
        /// <param name="path2"></param>
        /// <returns>返回合并后的路径。</returns>
        public static string Combine(string path, string path2)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (!string.IsNullOrEmpty(path2))
                {
                    // Backslashes in both parts become '/' before joining.
                    path = PathRepaceDirectorySeperatorChars(path);
                    path2 = PathRepaceDirectorySeperatorChars(path2);
                    // Exactly one '/' is kept at the join, e.g. "/a/" + "/b" gives "/a/b".
                    if (path[path.Length - 1] == '/' && path2[0] == '/') // "/path/" + "/path2" => "/path" + "/path2"
                        return path.Substring(0, path.Length - 1) + path2;
                    else if (path[path.Length - 1] != '/' && path2[0] != '/') // "/path" + "path2" => "/path" + "/path2"
                        return path + "/" + path2;
                    else // "/path" + "/path2" Or "path/" + "path2/"
                        return path + path2;
                }

                return path;
            }

            // An empty or null first part yields the second part as is, without separator
            // conversion.
            return path2;
        }

        /// <summary>
        /// 合并三个字符串，以形成路径。
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <param name="path3"></param>
        /// <returns>返回合并后的路径。</returns>
        public static string Combine(string path1, string path2, string path3)
        {
            return Combine(Combine(path1, path2), path3);
        }

        /// <summary>
        /// 合并全部路径,以形成路径。
        /// </summary>
        /// <param name="paths">路径列表</param>
        /// <returns>返回合并后的路径。</returns>
        public static string Combine(params string[] paths)
        {
            // No arguments give an empty string.
            if (paths.Length > 0)
            {
                string path = paths[0];
                for (int i = 1; i < paths.Length; ++i)
                {
                    path = Combine(path, paths[i]);
                }

                return path;
            }

            return string.Empty;
        }

        /// <summary>
        /// 将路径中的 \ 替换为 /。
        /// </summary>
        /// <param name="path"></param>
        /// <returns>返回修改后的路径。</returns>
        public static string PathRepaceDirectorySeperatorChars(string path)
        {
            if (!string.IsNullOrEmpty(path))
                return path.Replace('\\', '/');

            return path;
        }
        #endregion

        /// <summary>
        /// 用空格替换文件名中的无效字符。
        /// </summary>
        /// <param name="fileName">无效字符串。</param>
        /// <returns>替换后的字符串。</returns>
        public static string ReplaceFileNameInvalidChars(string fileName)
        {
            return ReplaceFileNameInvalidChars(fileName, ' ');
        }

        /// <summary>
        /// 用指定的字符替换文件名中的无效字符。
        /// </summary>
        /// <param name="fileName">无效字符串。</param>
        /// <param name="replaceChar">替换的字符。</param>
        /// <returns>替换后的字符串。</returns>
        public static string ReplaceFileNameInvalidChars(string fileName, char replaceChar)
        {
            if (fileName == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder(fileName.Length);

            char[] charsInvalidFiles = Path.GetInvalidFileNameChars();
            char[] charsInvalidOther = new char[] { '*', '?', ':', '�', '\uFFFE', '\uFFFF' };//考虑上面两个特殊值被当作":"的情况，将这两个加入

            char sepAltChar = UnixPath.AltDirectorySeparatorChar;
            char sepChar = UnixPath.DirectorySeparatorChar;


            for (int i = 0; i < fileName.Length; ++i)
            {
                char ch = fileName[i];

                // '\' is turned into '/' before the invalid-character test, so that separator
                // survives while the platform list would otherwise replace it.
                if (ch == sepAltChar)
                {
                    sb.Append(sepChar);
                }
                else if (PathUtils.CharInArray(ch, charsInvalidFiles) || PathUtils.CharInArray(ch, charsInvalidOther))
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
        /// 用指定的字符替换路径中的无效字符。
        /// </summary>
        /// <param name="filePath">无效路径。</param>
        /// <param name="replaceChar">替换的字符。</param>
        /// <returns>替换后的路径。</returns>
        public static string ReplacePathInvalidChars(string filePath, char replaceChar)
        {
            if (filePath == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder(filePath.Length);

            char[] charsInvalidPaths = Path.GetInvalidPathChars();
            char[] charsInvalidOther = new char[] { '*', '?', ':', '�', '\uFFFE', '\uFFFF' };
            char sepAltChar = UnixPath.AltDirectorySeparatorChar;
            char sepChar = UnixPath.DirectorySeparatorChar;

            for (int i = 0; i < filePath.Length; ++i)
            {
                char ch = filePath[i];

                if (ch == sepAltChar)
                {
                    sb.Append(sepChar);
                }
                else if (PathUtils.CharInArray(ch, charsInvalidPaths) || PathUtils.CharInArray(ch, charsInvalidOther))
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
        /// Performs no check; every caller here accepts any characters.
        /// </summary>
        internal static void CheckInvalidPathChars(string path)
        {
        }

        /// <summary>
        /// 获取路径中的无效字符。
        /// </summary>
        /// <returns></returns>
        public static char[] GetInvalidPathChars()
        {
            // A single NUL character.
            return new char[1];
        }
        /// <summary>
        /// 获取文件名中的无效字符。
        /// </summary>
        /// <returns></returns>
        public static char[] GetInvalidFileNameChars()
        {
            return new char[2] { '\0', '/' };
        }
    }
}

/*
 * Static helpers that take paths apart and build them again. Each splits on both the primary and
 * the alternate separator and joins with the primary one. Relative paths come from counting the
 * tokens that a root and a path share, then adding ".." for each remaining root token. Absolute
 * paths come from using up leading ".." tokens by trimming the root. Per-user, local and
 * machine-wide data folders share one helper that nests company, product and version folders under
 * a system special folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public static class PathUtils
	{
        /// <summary>
        /// Splitting on both characters lets input with mixed separators tokenize the same way,
        /// while every rebuilt path uses only Path.DirectorySeparatorChar.
        /// </summary>
        private static readonly char[] directorySeparatorChars = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        private const string upOneLevel = "..";

        public static string GetPathWithoutExtension(string path)
        {
            // A null extension removes the extension and its dot, so "a\b.txt" becomes "a\b".
            return Path.ChangeExtension(path, null);
        }

        /// <summary>
        /// Tokens split on both separators; a leading token that is empty (a rooted path) or ends in
        /// the volume separator (a drive such as "C:") is skipped. The last token is treated as the
        /// file name and is never counted. For "C:\a\b\f.txt", count is 2: index 1 gives "a", -1 gives "b", 0 gives "a\b",
        /// and 3 or -3 gives an empty string.
        /// </summary>
        public static string GetSubdirectoryName(string path, int index)
        {
            var directories = path.Split(directorySeparatorChars);
            int start = 0;
            if (directories[0].Length == 0 || directories[0][directories[0].Length - 1] == Path.VolumeSeparatorChar)
            {
                start = 1;
            }
            // Math.Max keeps count at zero when nothing is left before the file name: "C:" splits
            // to one token, and with start 1 that would otherwise give -1.
            int count = Math.Max(directories.Length - start - 1, 0);
            if (index == 0)
            {
                string[] temp = new string[count];
                Array.Copy(directories, start, temp, 0, count);
                return String.Join(new string(Path.DirectorySeparatorChar, 1), temp);
            }
            if (Math.Abs(index) > count)
            {
                return String.Empty;
            }
            if (index > 0)
            {
                return directories[start + index - 1];
            }
            // A negative index counts back from the last directory: for "C:\a\b\f.txt" with start
            // 1 and count 2, index -1 reads element 1+2-1 = 2, which is "b".
            return directories[start + count + index];
        }

        public static string RemoveRoot(string path, int index)
        {
            if (path == null) throw new ArgumentNullException("path");
            // Index -1 skips the loop and returns the path unchanged; index n otherwise strips
            // everything up to and including separator n+1.
            if (index < -1) throw new ArgumentOutOfRangeException("index", index, "Index is less than -1");

            var offset = 0;
            // A path starting with two separators (a UNC path) gets two extra separators to
            // pass, so index 0 on "\\srv\share\a" gives "share\a".
            if (index != -1 && path.Length > 2 && Array.IndexOf(directorySeparatorChars, path[0]) != -1 && Array.IndexOf(directorySeparatorChars, path[1]) != -1)
            {
                index += 2;
            }
            // Each pass moves offset past one more separator. If separators run out first, the
            // text after the last one found is returned, so index 5 on "C:\a\b" gives "b".
            while (index != -1)
            {
                var indexOfDS = path.IndexOfAny(directorySeparatorChars, offset);
                if (indexOfDS == -1) break;
                offset = indexOfDS + 1;
                --index;
            }
            if (offset != 0)
            {
                return path.Substring(offset);
            }
            return path;
        }

        public static string GetRelativePath(string path)
        {
            return GetRelativePath(path, Directory.GetCurrentDirectory());
        }

        public static string GetRelativePath(string path, string root)
        {
            return GetRelativePath(path, root, false);
        }

        public static string GetRelativeDirectoryPath(string path, string root)
        {
            return GetRelativePath(path, root, true);
        }

        private static string GetRelativePath(string path, string root, bool isDirectory)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (root == null) throw new ArgumentNullException("root");

            // Paths on different roots have no relative form, so the path comes back as given; the
            // root comparison ignores case.
            if (String.Compare(Path.GetPathRoot(root), Path.GetPathRoot(path), true) != 0) return path;

            var rootTokens = root.Split(directorySeparatorChars);
            // For a file, only its directory is tokenized, and the file name is added back at the
            // end.
            var pathTokens = ((isDirectory) ? path : Path.GetDirectoryName(path)).Split(directorySeparatorChars);

            int diffPosition;
            // The scan starts at token 1 because the roots were already found equal. For root
            // "C:\a\b" and path "C:\a\c\f.txt", it stops at 2, which gives "..", then "..\c", then
            // "..\c\f.txt".
            for (diffPosition = 1; diffPosition < rootTokens.Length && diffPosition < pathTokens.Length; ++diffPosition)
            {
                if (String.Compare(rootTokens[diffPosition], pathTokens[diffPosition], true) != 0) break;
            }

            var builder = new StringBuilder();
            for (int i = diffPosition; i < rootTokens.Length; ++i)
            {
                // One ".." is written for each root token past the shared prefix, each separated
                // from the one before.
                if (i != diffPosition) builder.Append(Path.DirectorySeparatorChar);
                builder.Append(upOneLevel);
            }

            for (int i = diffPosition; i < pathTokens.Length; ++i)
            {
                if (builder.Length > 0) builder.Append(Path.DirectorySeparatorChar);
                builder.Append(pathTokens[i]);
            }
            if (!isDirectory)
            {
                if (builder.Length > 0) builder.Append(Path.DirectorySeparatorChar);
                builder.Append(Path.GetFileName(path));
            }
            return builder.ToString();
        }

        public static string GetAbsolutePath(string path)
        {
            return GetAbsolutePath(path, Directory.GetCurrentDirectory());
        }

        public static string GetAbsolutePath(string path, string root)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (root == null) throw new ArgumentNullException("root");

            // Rooted paths are returned as they are; root is only used for relative input.
            if (Path.IsPathRooted(path)) return path;

            var rootTokens = root.Split(directorySeparatorChars);
            var pathTokens = path.Split(directorySeparatorChars);

            int rootLevels = rootTokens.Length;
            int firstPathToken = 0;
            int diffPosition;
            // Leading ".." tokens each drop one root token, and the loop stops at the first other
            // token, whose position is where copying of the path starts.
            for (diffPosition = 0; diffPosition < pathTokens.Length; ++diffPosition)
            {
                if (pathTokens[diffPosition] == upOneLevel)
                {
                    // The root never shrinks below its first token, so the drive is kept:
                    // "..\..\..\x" against "C:\a" gives "C:\x".
                    if (rootLevels > 1)
                    {
                        --rootLevels;
                    }
                }
                else
                {
                    firstPathToken = diffPosition;
                    break;
                }
            }

            var builder = new StringBuilder();
            for (int i = 0; i < rootLevels; ++i)
            {
                if (i != 0) builder.Append(Path.DirectorySeparatorChar);
                builder.Append(rootTokens[i]);
            }

            // The last token is left to the next step. For root "C:\a\b" and "..\c\f.txt", this
            // writes "C:\a" then "\c", and the next step adds "\f.txt".
            for (int i = firstPathToken; i < pathTokens.Length - 1; ++i)
            {
                if (i != 0 || rootLevels != 0) builder.Append(Path.DirectorySeparatorChar);
                builder.Append(pathTokens[i]);
            }

            // A trailing separator leaves an empty last token, which is dropped, so "sub\" against
            // "C:\a\b" gives "C:\a\b\sub".
            if (pathTokens[pathTokens.Length - 1].Trim() != String.Empty)
            {
                builder.Append(Path.DirectorySeparatorChar);
                builder.Append(pathTokens[pathTokens.Length - 1]);
            }
            return builder.ToString();
        }

        private static string GetAssemblyDataPath(string appDataPath, Assembly assembly)
        {
            var assemblyName = assembly.GetName();
            var assemblyCompanyAttributes = (AssemblyCompanyAttribute[])assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
            var assemblyProductAttributes = (AssemblyProductAttribute[])assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
            var assemblyVersionAttributes = (AssemblyVersionAttribute[])assembly.GetCustomAttributes(typeof(AssemblyVersionAttribute), true); ;

            // With no company attribute the company level is left out. The product falls back to
            // the assembly's simple name, and the version falls back to the assembly version,
            // giving for example appData\Company\Product\1.0.0.0.
            var folderName = assemblyCompanyAttributes.Length == 0 ? string.Empty : assemblyCompanyAttributes[0].Company + Path.DirectorySeparatorChar;
            var subFolderName = (assemblyProductAttributes.Length == 0 ? assemblyName.Name : assemblyProductAttributes[0].Product) + Path.DirectorySeparatorChar;
            var version = assemblyVersionAttributes.Length == 0 ? assemblyName.Version.ToString() : assemblyVersionAttributes[0].Version;
            return Path.Combine(appDataPath, folderName + subFolderName + version);
        }

        public static string GetAppDataPath()
        {
            // GetCallingAssembly names the assembly that called this method, so the folder belongs
            // to the caller and not to this utility's assembly.
            return GetAppDataPath(Assembly.GetCallingAssembly());
        }

        public static string GetAppDataPath(Assembly assembly)
        {
            return GetAssemblyDataPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), assembly);
        }

        public static string GetLocalAppDataPath()
        {
            return GetLocalAppDataPath(Assembly.GetCallingAssembly());
        }

        public static string GetLocalAppDataPath(Assembly assembly)
        {
            return GetAssemblyDataPath(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), assembly);
        }

        public static string GetCommonAppDataPath()
        {
            return GetCommonAppDataPath(Assembly.GetCallingAssembly());
        }

        public static string GetCommonAppDataPath(Assembly assembly)
        {
            return GetAssemblyDataPath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), assembly);
        }

        public static void CreatePathToFile(string fileName)
        {
            // CreateDirectory makes every missing folder on the file's parent path and does
            // nothing for folders that already exist; the file itself is not created.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
        }
    }
}

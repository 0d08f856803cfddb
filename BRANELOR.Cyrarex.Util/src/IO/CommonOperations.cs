using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using BRANELOR.Cyrarex.Util.Extensions;

namespace BRANELOR.Cyrarex.Util.IO
{
	/// <summary>
	/// A collection of common file/folder operation functions.
	/// </summary>
	public static class CommonOperations
	{
		private static string directorySeparator;
		private static string altDirectorySeparator;
		private static string volumeSeparator;
		private static Regex driveRootedRegex;
		private static Regex uncRootedRegex;
		private static Regex altDriveRootedRegex;
		private static Regex altUncRootedRegex;

		static CommonOperations()
		{
			// Separators are regex-escaped here so the rooted-path patterns below match them
			// literally; a backslash unescaped would start an escape sequence.
			char separator = Path.DirectorySeparatorChar;
			directorySeparator = Regex.Escape(separator.ToString());
			separator = Path.AltDirectorySeparatorChar;
			altDirectorySeparator = Regex.Escape(separator.ToString());
			separator = Path.VolumeSeparatorChar;
			volumeSeparator = Regex.Escape(separator.ToString());

			// Matches a drive letter, the volume separator and a separator followed by at least
			// one character, so a bare drive root such as "C:\" does not count as absolute here.
			driveRootedRegex = new Regex(@"^[a-zA-Z]" + volumeSeparator + directorySeparator + @".+$", RegexOptions.Compiled);
			// Matches two leading separators, a server name, then a literal backslash and at least
			// one more character, so a server with no share after it does not match.
			uncRootedRegex = new Regex(@"^" + directorySeparator + directorySeparator + @"[^" + directorySeparator + @"]+\\.+$", RegexOptions.Compiled);
			altDriveRootedRegex = new Regex(@"^[a-zA-Z]" + volumeSeparator + altDirectorySeparator + @".+$", RegexOptions.Compiled);
			altUncRootedRegex = new Regex(@"^" + altDirectorySeparator + altDirectorySeparator + @"[^" + altDirectorySeparator + @"]+\\.+$", RegexOptions.Compiled);
		}

		/// <summary>
		/// Gets the name of the next available name for a file in a specific directory.
		/// </summary>
		/// <param name="directory">The directory where the file will be created.</param>
		/// <param name="nameBase">The base name of the file to be created.</param>
		/// <returns>The next available name for a file in a specific directory.</returns>
		public static string GetNextAvailableFileName(string directory, string nameBase)
		{
			return getNextAvailableName(directory, nameBase, true);
		}

		/// <summary>
		/// Gets the name of the next available name for a file in a specific directory.
		/// </summary>
		/// <param name="directory">The directory where the file will be created.</param>
		/// <param name="nameBase">The base name of the file to be created.</param>
		/// <returns>The next available name for a folder in a specific directory.</returns>
		public static string GetNextAvailableFolderName(string directory, string nameBase)
		{
			return getNextAvailableName(directory, nameBase, false);
		}

		/// <summary>
		/// Copies a source directory and its contents to a destination directory.
		/// </summary>
		/// <param name="sourceDirName">The source directory (with path)</param>
		/// <param name="targetDirName">The destination directory (with path)</param>
		/// <param name="copySubDirs">True to also copy all subdirectories of the source directory recusivelly.</param>
		/// <param name="verifyCopy">Optionally can verify that the directory and all the files were really copied to the destination directory.</param>
		/// <returns>True if the directory ifsel, and all files and directories if specified, were successfully copied to the destination; otherwise false.</returns>
		public static bool CopyDirectory(string sourceDirName, string targetDirName, bool copySubDirs, bool verifyCopy = false)
		{
			// Starts true only when verification is requested; without verification the method
			// always returns false, even after a full copy.
			bool success = verifyCopy;

			// Get the subdirectories for the specified directory.
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);

			if (!dir.Exists)
				throw new DirectoryNotFoundException("Directory not found: " + sourceDirName);

			// Create the subdirectory if it does not exist.
			if (!Directory.Exists(targetDirName))
				Directory.CreateDirectory(targetDirName);
			
			// Get directory existence correctly
			if (verifyCopy)
				success = Directory.Exists(targetDirName);

			// Get the files in the directory and copy them to the new location.
			foreach (FileInfo file in dir.GetFiles())
			{
				// Existing files at the target are never overwritten; CopyTo with false throws if
				// the name is taken, and that exception leaves the copy partly done.
				string temppath = Path.Combine(targetDirName, file.Name);
				file.CopyTo(temppath, false);

				if (verifyCopy)
					success &= File.Exists(temppath);
			}

			// If copying subdirectories, copy them and their contents to new location.
			if (copySubDirs)
			{
				// Recursion passes the same flags down, so one failed check anywhere in the tree
				// makes the whole result false.
				foreach (DirectoryInfo subdir in dir.GetDirectories())
					success &= CopyDirectory(subdir.FullName, Path.Combine(targetDirName, subdir.Name), copySubDirs, verifyCopy);
			}

			return success;
		}

		/// <summary>
		/// Resolves a path coming from a file reference, which in turn can be relative or absolute, using the current container file.
		/// </summary>
		/// <param name="fileReference">The reference string to be resolved, which is a file path that can be relative, such as a '<code file:///>' anchor target.</param>
		/// <param name="containerFile">The current file where the file reference is declared. If the reference is relative it will be resolved relative to this file path.</param>
		/// <returns>The path where the file is declared, resulting from the resolution, with '..' elements removed and '.' elements merged as necessary.</returns>
		public static string ResolveFileRelativeFilePath(string fileReference, string containerFile)
		{
			string resultingPath = null;

			// Any failure, including a null reference or a container with no directory, is
			// swallowed and the method returns null.
			try
			{
				// Surrounding spaces, tabs and double quotes are trimmed before the rooted test,
				// so a quoted relative reference still resolves against the container file.
				fileReference = fileReference.Trim(' ', '\t', '"');

				// If relative, resolve to absolute using container file.
				if (!Path.IsPathRooted(fileReference))
					fileReference = Path.Combine(Path.GetDirectoryName(containerFile), fileReference);

				resultingPath = NormalizePath(fileReference);
			}
			catch { }

			return resultingPath;
		}

		/// <summary>
		/// Normalizes a path by elevating elements separated by backslash ('\') and avoiding anychar elements ('.').
		/// </summary>
		/// <remarks>
		/// This function works with both absolute and relative paths, contrary to the framework function <see cref="Path.GetFullPath"/>, which
		/// is does not work with relative paths.
		/// </remarks>
		/// <param name="path">The path to be normalized.</param>
		/// <returns>A normalized path where elements separated by backslash ('\') are elevated, avoiding 'any-char' elements ('.').</returns>
		public static string NormalizePath(string path)
		{
			if (string.IsNullOrWhiteSpace(path))
				return path;

			// Quotes are removed before validation because the quote character is not accepted as
			// part of a valid path.
			path = StripQuotes(path);

			if (!IsValidPath(path))
				return null;

			string normalizedPath = null;

			// If already absolute, delegate the normalization to the framework method.
			if (Path.IsPathRooted(path))
			{
				try
				{
					normalizedPath = Path.GetFullPath(path);
				}
				catch
				{
					normalizedPath = null;
				}
			}
			else
			{
				// Normalize a relative path by removing '.' and '..' and trim the '\'.
				var elements = new List<string>();
				// Both separator kinds split the path, so mixed forward and backslash input is
				// rebuilt with the platform separator only.
				string[] splits = path.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

				// A ".." that cannot cancel a previous element is kept, so "..\..\a" stays as it
				// is, while "a\..\..\b" becomes "..\b".
				foreach (string str in splits)
				{
					// Skip 'anychar' element.
					if (str == ".")
						continue;

					// Elevate one level by removing the element before this one.
					else
					if (str == ".." && elements.Count > 0 && elements.Last() != "..")
						elements.RemoveAt(elements.Count - 1);

					// Add the current element.
					else
						elements.Add(str);
				}

				// Path.Combine skips empty strings, so empty elements from doubled or trailing
				// separators disappear in the rebuild.
				normalizedPath = string.Empty;

				// Rebuild the path ignoring empty strings.
				foreach (string str in elements)
					normalizedPath = Path.Combine(normalizedPath, str);
			}

			return normalizedPath;
		}


		/// <summary>
		/// Ensures that the given path has the specified extension. If the path already has that extension, sets it to the specified path.
		/// </summary>
		/// <param name="path">The path that must have the new extension appended, if not the case.</param>
		/// <param name="extension">The new extension to be appended to the path, deppending on whether the current path has that extension.</param>
		/// <returns>The resulting path after enforcing the given extension.</returns>
		public static string EnsureExtension(string path, string extension)
		{
			if (string.IsNullOrWhiteSpace(path))
				return path;

			// The extension is checked as a file name, so one with a separator or other invalid
			// name character leaves the path untouched.
			if (string.IsNullOrWhiteSpace(extension) || (!IsValidFileOrFolderName(extension)))
				return path;

			bool isQuoted = IsQuotedLine(path);
			var newPath = StripQuotes(path);

			if (!IsValidPath(newPath))
				return path;

			extension = extension.Trim();

			if (!string.IsNullOrWhiteSpace(extension))
			{
				if (extension.FirstOrDefault() != '.')
					extension = '.' + extension;

				// The comparison ignores case: "model.DAT" with extension "dat" stays unchanged,
				// while "model.txt" becomes "model.txt.dat"; the old extension is kept, not
				// replaced.
				if (!Path.GetExtension(newPath).Equals(extension, StringComparison.OrdinalIgnoreCase))
					newPath += extension;
			}

			// The result is wrapped in double quotes when the input was quoted, even if it used
			// single quotes.
			if (isQuoted)
				return string.Format("\"{0}\"", newPath);

			return newPath;
		}

		/// <summary>
		/// Obtains the relative file path for an absolute file path given a root path.
		/// </summary>
		/// <param name="path">The absolute path of a file to be converted to relative path. If not a rooted path, the path parameter will be returned without any change.</param>
		/// <param name="root">The root path used to resolve the relative path.</param>
		/// <param name="allowOutsideRoot">True to allow relative paths outside the root, such as '..\..\outside.txt'; otherwise false.</param>
		/// <returns>The relative path for a resolved path according to the given root directory.</returns>
		public static string GetRelativePath(string path, string root, bool allowOutsideRoot)
		{
			// Make sure path and root have the same directory separator type and that they don't end with any.
			path = path.TrimEnd(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			// Trailing separators are removed so that "C:\a\" and "C:\a" compare equal and the
			// index below points at the separator after the root.
			root = root.TrimEnd(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

			if (!Path.IsPathRooted(path))
				return path;

			if (path.Equals(root, StringComparison.OrdinalIgnoreCase))
				return ".";

			// The separator check stops a sibling such as "C:\ab" from counting as inside root
			// "C:\a".
			if (path.StartsWith(root, StringComparison.OrdinalIgnoreCase)
				&& (path[root.Length] == Path.DirectorySeparatorChar || path[root.Length] == Path.AltDirectorySeparatorChar))
				return path.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

			if (allowOutsideRoot)
			{
				string[] rootElements = root.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
				string[] pathElements = path.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
				int countRootElements = rootElements.Count();
				int countPathElements = pathElements.Count();

				int matchCount = 0;

				// Counts leading elements that match case-insensitively; with root "C:\a\b" and
				// path "C:\a\c\d" the count is 2.
				for (int i = 0; i < countRootElements && i < countPathElements; i++)
				{
					if (!rootElements[i].Equals(pathElements[i], StringComparison.OrdinalIgnoreCase))
						break;

					matchCount++;
				}

				// Don't support when the drive letters are different.
				if (matchCount < 1)
					return null;

				// Build the relative path to outside root.
				string outsideRootRelativePath = string.Empty;

				// One ".." per root element past the match; for the example above this yields
				// "..\c\d".
				for (int i = 0; i < (countRootElements - matchCount); i++)
					outsideRootRelativePath = Path.Combine("..", outsideRootRelativePath);

				for (int i = matchCount; i < countPathElements; i++)
					outsideRootRelativePath = Path.Combine(outsideRootRelativePath, pathElements[i]);

				return outsideRootRelativePath;
			}
			else
				return null;
		}

		/// <summary>
		/// Resolves a relative path against a root path.
		/// </summary>
		/// <param name="path">A relative path to be prepended by the root path.</param>
		/// <param name="root">The root path prepending the relative file path. If not rooted, the path parameter will be concatenated with itself and the resolution resultant will be wrong.</param>
		/// <returns>The absolute path resolved with the root path, which looks the same as the resolution done with a <see cref="Uri"/> object.</returns>
		public static string ReverseRelativePath(string path, string root)
		{
			// Null is returned unless path is relative and root is rooted.
			if (path == null || root == null || Path.IsPathRooted(path) || !Path.IsPathRooted(root))
				return null;

			path = path.Trim();
			root = root.Trim();

			// Compose the two paths verifying directory separator char
			string resolvedPath = (root.EndsWith(Path.AltDirectorySeparatorChar.ToString()) || root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				? root + path
				: root + Path.DirectorySeparatorChar + path;

			// Normalize path removing relative phases
			return NormalizePath(resolvedPath);
		}

		/// <summary>
		/// Sets or clears a file with the <see cref="FileAttributes.Hidden"/> attribute.
		/// </summary>
		/// <param name="fileName">The full path to the file.</param>
		/// <param name="isHidden">True to set the hidden attribute; otherwise false to clear the hidden attribute, which can be set before.</param>
		public static void SetHiddenAttribute(string fileName, bool isHidden)
		{
			// Every failure, such as a missing file or denied access, is silently ignored.
			try
			{
				FileAttributes attributes = File.GetAttributes(fileName);

				// Nothing is written when the file already has the requested state.
				if (isHidden == ((attributes & FileAttributes.Hidden) != 0))
					return;

				// Clearing works by keeping only the listed flags, so Hidden and any flag not in
				// the list are dropped.
				if (isHidden)
					File.SetAttributes(fileName, attributes | (FileAttributes.Hidden));
				else
					File.SetAttributes(fileName, attributes & (FileAttributes.ReadOnly | FileAttributes.System | FileAttributes.Directory | FileAttributes.Archive | FileAttributes.Device | FileAttributes.Normal | FileAttributes.Temporary
						| FileAttributes.SparseFile | FileAttributes.ReparsePoint | FileAttributes.Compressed | FileAttributes.Offline | FileAttributes.NotContentIndexed | FileAttributes.Encrypted));
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Sets or clears a file with the <see cref="FileAttributes.ReadOnly"/> attribute.
		/// </summary>
		/// <param name="fileName">The full path to the file.</param>
		/// <param name="isReadOnly">True to set the read-only attribute; otherwise false to clear the read-only attribute, which can be set before.</param>
		public static void SetReadOnlyAttribute(string fileName, bool isReadOnly)
		{
			// Every failure, such as a missing file or denied access, is silently ignored.
			try
			{
				FileAttributes attributes = File.GetAttributes(fileName);

				if (isReadOnly == ((attributes & FileAttributes.ReadOnly) != 0))
					return;

				// Clearing keeps only the listed flags, so ReadOnly and any flag not in the list
				// are dropped.
				if (isReadOnly)
					File.SetAttributes(fileName, attributes | (FileAttributes.ReadOnly));
				else
					File.SetAttributes(fileName, attributes & (FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory | FileAttributes.Archive | FileAttributes.Device | FileAttributes.Normal | FileAttributes.Temporary
						| FileAttributes.SparseFile | FileAttributes.ReparsePoint | FileAttributes.Compressed | FileAttributes.Offline | FileAttributes.NotContentIndexed | FileAttributes.Encrypted));
			}
			catch (Exception)
			{}
		}
		/// <summary>
		/// Checks whether the specified path is an absolute path.
		/// </summary>
		/// <param name="path">The path to be checked.</param>
		/// <returns>True if it contains an absolute path, including the drive letter (or UNC path). False otherwise.</returns>
		public static bool IsPathAbsolute(string path)
		{
			if (!Path.IsPathRooted(path))
				return false;

			// Path.IsPathRooted also accepts "\dir" and "C:dir"; the patterns additionally require
			// a drive with a separator or a server and share.
			bool isPathAbsolute = driveRootedRegex.IsMatch(path) || uncRootedRegex.IsMatch(path) || altDriveRootedRegex.IsMatch(path) || altUncRootedRegex.IsMatch(path);

			return isPathAbsolute;
		}

		/// <summary>
		/// Checks whether a path, even including illegal file and folder names, is valid and legal (ignore wildcards if specified).
		/// </summary>
		/// <param name="path">The path to be validated.</param>
		/// <param name="allowWildcards">True to allow wildcards in the path, such as '*' and '?'.</param>
		/// <returns>True if it is a valid path according to the system; otherwise false.</returns>
		public static bool IsValidPath(string path, bool allowWildcards = false)
		{
			if (string.IsNullOrWhiteSpace(path))
				return false;

			// Remove namespace if defined.
			if (path.StartsWith(@"\\?\UNC\", StringComparison.OrdinalIgnoreCase))
				path = path.Substring(@"\\?\UNC\".Length);

			else
			if (path.StartsWith(@"\\?\"))
				path = path.Substring(@"\\?\".Length);

			else
			if (path.StartsWith(@"\\"))
				path = path.Substring(@"\\".Length);

			// Remove trailing slash and backslash if there is or Path.HasExtension() will give wrong results.
			if (path.Last() == Path.DirectorySeparatorChar || path.Last() == Path.AltDirectorySeparatorChar)	 
				path = path.Substring(0, path.Length -1);

			// With wildcards allowed only invalid path characters are checked; per-name checks,
			// which would reject '*' and '?', are skipped.
			if (-1 != path.IndexOfAny(Path.GetInvalidPathChars()))
				return false;

			if (allowWildcards)
				return true;

			IEnumerable<string> elements = path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

			// The first element of a rooted path, such as "C:", is skipped because the volume
			// separator is not valid in a file name.
			if (Path.IsPathRooted(path))
				elements = elements.Skip(1);

			// Return false when found an element with an illegal file or foldeer name.
			return (elements.FirstOrDefault(x => !IsValidFileOrFolderName(x)) == null);
		}

		/// <summary>
		/// Checks whether a name of file or folder is valid and legal (ignore wildcards or backslashes OR separated paths).
		/// </summary>
		/// <param name="name">The file or folder names with chars to be checked.</param>
		/// <returns>True if it is a valid file or folder name according to the system; otherwise false.</returns>
		public static bool IsValidFileOrFolderName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return false;

			return -1 == name.IndexOfAny(Path.GetInvalidFileNameChars());
		}

		/// <summary>
		/// A whole line wrapped in double quotes, or in single quotes; the captured value is what
		/// lies between them.
		/// </summary>
		private static Regex quoteExtractRegex = new Regex(@"^(""(?<quoted_value>[^""]+)""|'(?<quoted_value>[^']+)')$", RegexOptions.Compiled);

		/// <summary>
		/// Checks if a file path is quoted, with single or double quotes.
		/// </summary>
		/// <param name="line">The line to be checked for quotes. If null, will trhow an <see cref="ArgumentNullException"/>.</param>
		/// <param name="ignoreSpaces">True if will ignore spaces around quotes; otherwise false to force the line to have quotes at their root.</param>
		/// <returns>True if quoited; otherwise false. Spaces around the path may be ignored or not, deppending on the parameter.</returns>
		public static bool IsQuotedLine(string line, bool ignoreSpaces = true)
		{
			if (line == null)
				throw new ArgumentNullException("line", "Cannot verify if a null line is quoted.");

			if (ignoreSpaces)
				line = line.Trim();

			return quoteExtractRegex.IsMatch(line);
		}

		/// <summary>
		/// Removes double ('"') and single quotes ("'") from a line.
		/// </summary>
		/// <param name="line">The line to have quotes trimmed out. If null will throw an <see cref="ArgumentNullException"/>.</param>
		/// <param name="trimInside">True if will also trim the string inside quotes from white spaces; otherwise false.</param>
		/// <returns>The quoteless line. Spaces around the path may be ignored or not, deppending on the parameter.</returns>
		public static string StripQuotes(string line, bool trimInside = true)
		{
			if (line == null)
				throw new ArgumentNullException("line", "Cannot verify if a null line is quoted.");

			line = line.Trim();

			Match m = quoteExtractRegex.Match(line);
			var quotedValueIndex = quoteExtractRegex.GroupNumberFromName("quoted_value");

			if (m.Success)
			{
				line = m.Groups[quotedValueIndex].Captures[0].Value;
				if (trimInside)
					line = line.Trim();
			}

			return line;
		}

		/// <summary>
		/// Transforms a wildcard in a regular expression where <i>'*'</i> means any string, while <i>'?'</i> any single character.
		/// </summary>
		/// <param name="wildcard">Wildcard string containing single asterisks and question marks. Additionally wildcard can have multiple options when separated by vertical bar char ('|').</param>
		/// <returns>The resulting regular expression which will have all wildcards replaced by proper regular expression groups.</returns>
		public static Regex WildcardToRegex(string wildcard)
		{
			if (wildcard == null)
				wildcard = string.Empty;

			// Extract all non-empty and uniqie wildcards to build a multiple wildcard option expression.
			IEnumerable<string> wildcards = wildcard.Split('|').Select(x => x.Trim()).Distinct().Where(x => !string.IsNullOrWhiteSpace(x));

			var resultingRe = new StringBuilder(@"^(?:");

			foreach (var w in wildcards)
			{
				var nw = w;

				// If none of the wilcard chars are defined, force a '*' before and after the string.
				if (!w.Contains('*') && !w.Contains('?'))
					nw = @"*" + w + @"*";

				// The '|' separator is added before every term except the first, since the builder
				// then still holds only "^(?:". The group keeps every term anchored at both ends.
				if (resultingRe.Length > 4)
					resultingRe.Append('|');

				// Escaping first and then replacing the escaped "\*" and "\?" keeps every other
				// character literal; "*" also matches no character.
				resultingRe.Append(Regex.Escape(nw)
					.Replace(@"\*", @"([^\0]*)")	// any string
					.Replace(@"\?", @".")	// any single char
				);
			}

			// With no non-empty terms the pattern is "^(?:)$", matching only an empty string.
			resultingRe.Append(")$");

			return new Regex(resultingRe.ToString(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
		}

		/// <summary>
		/// Replaces all tab ('\t') characters with spaces given the specified spacing.
		/// </summary>
		/// <param name="lines">The list of lines which are to have tab characters replaced with proper spaces.</param>
		/// <param name="tabSpacing">The spacing that a tab character is worth. Minimum acepted value is two spaces.</param>
		public static void RemoveTabs(List<string> lines, int tabSpacing = 8)
		{
			if (lines == null || tabSpacing < 2)
				return;

			// Replace tabs with (tabSpacing) amount of spaces
			for (int index = 0; index < lines.Count; index++)
			{
				if (lines[index] != null && lines[index].Contains('\t'))
				{
					var buffer = new StringBuilder();
					var chars = lines[index].ToCharArray();
					int charPos = 0;

					for (int i = 0; i < chars.Length; i++)
					{
						if (chars[i] == '\t')
						{
							// Tabs expand to the next tab stop, not a fixed width: with spacing 8,
							// a tab at column 3 adds 5 spaces.
							int spaces = tabSpacing - (charPos % tabSpacing);

							buffer.Append(new string(' ', spaces));
							charPos += spaces;
						}
						else
						{
							buffer.Append(chars[i]);
							charPos++;
						}
					}

					lines[index] = buffer.ToString();
				}
			}
		}

		/// <summary>
		/// Replace character in a text string that are illegal for a file or folder name by a name that can be included in a name of a file or folder.
		/// </summary>
		/// <param name="text">The text with characters to be replaced.</param>
		/// <param name="replacement">The replacement text to use when a char of the text is found to be illegal.</param>
		public static string ReplaceIllegalCharacters(string text, string replacement)
		{
			// A name that is already valid is returned as it stands, without checking the
			// replacement.
			if (IsValidFileOrFolderName(text))
				return text;

			if (!IsValidFileOrFolderName(replacement))
				return null;

			// Reached only when text is null or white space, which is never a valid name, so the
			// whole text becomes the replacement.
			if (string.IsNullOrWhiteSpace(text))
				return replacement;

			var resultName = new StringBuilder();

			foreach (char ch in text)
			{
				if (Path.GetInvalidFileNameChars().Contains(ch))
					resultName.Append(replacement);
				else
					resultName.Append(ch);
			}

			return resultName.ToString();
		}

		/// <summary>
		/// Returns the next name that can be used to create a new file given a folder and an initial name for the file.
		/// </summary>
		/// <param name="directory">The directory where a new file is to be created.</param>
		/// <param name="nameBase">The initial/suggested name for a file.</param>
		/// <returns>The resulting name of an available file.</returns>
		private static string getNextAvailableName(string directory, string nameBase, bool isFile)
		{
			// Folder names keep any dot part as part of the base, so "run.v2" becomes "run.v2
			// (1)", while a file "run.v2" becomes "run(1).v2".
			var fileNameWithoutExtension = isFile ? Path.GetFileNameWithoutExtension(nameBase) : Path.GetFileName(nameBase);
			var extension = Path.GetExtension(nameBase);

			var fileNumeration = 1;
			var resultingName = nameBase;

			if (isFile)
			{
				// Numbering restarts from 1 for each call and checks the disk only, so two callers
				// may receive the same name before either creates it.
				while (File.Exists(Path.Combine(directory, resultingName)))
					resultingName = string.Format("{0}({1}){2}", fileNameWithoutExtension, fileNumeration++, (extension.Length > 0 ? extension : string.Empty));
			}
			else
			{
				while (Directory.Exists(Path.Combine(directory, resultingName)))
					resultingName = string.Format("{0} ({1})", fileNameWithoutExtension, fileNumeration++);
			}

			return resultingName;
		}
	}
}

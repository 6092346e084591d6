/*
 * Rewrites a folder path in place through the ref parameter. For a path containing "/Snapshots" in
 * any case, the text of each "/IN_ARCH"…"_EXT_ARCH" segment is Base64-decoded as UTF-8 and joined,
 * and that joined text replaces the path. If the path then contains "&#", a fixed chain of
 * character and substring removals runs, and "%e" is turned back into "/". Other paths containing
 * "_EXT_ARCH" after index 0 only have the markers and a fixed set of substrings deleted.
 * Exceptions are swallowed, so the caller keeps whatever value the path held when one occurred.
 */
using System;
using System.Text;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {
		/// <summary>
		/// A null path throws inside the try and is left null. An empty path matches no branch and
		/// comes back unchanged.
		/// </summary>
		public void CheckEncodedFolder(ref string strFolderPath)
        {
            try
            {
				// The second test covers the first, so any path containing "/Snapshots" in any
				// case enters this branch.
				if (strFolderPath.IndexOf("/Top of Personal Folders/Snapshots", 0, StringComparison.OrdinalIgnoreCase) >= 0
					|| strFolderPath.IndexOf("/Snapshots", 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
					try
					{
						if (strFolderPath.IndexOf("/IN_ARCH", 0 , StringComparison.OrdinalIgnoreCase) >= 0)	
						{
							string strConvertedStr = "";
							int g = 0;
							// This search is case-sensitive, unlike the test above it. A lowercase
							// "/in_arch" passes that test, but the loop never runs and the path is
							// left unchanged.
							while (strFolderPath.IndexOf ("/IN_ARCH", 0) != -1)
							{
								g = strFolderPath.IndexOf ("/IN_ARCH", 0);
								if (g == -1)
								{
									break;
								}
								// The search starts at the opener, so it finds the closing marker
								// after it. If none is found, the loop stops and the segments
								// decoded so far still replace the path.
								int h = strFolderPath.IndexOf ("_EXT_ARCH", g);
								if (h == -1)
								{
									break;
								}
								// The offset skips the 8 characters of "/IN_ARCH" plus one more.
								// For "/IN_ARCH_xxxx_EXT_ARCH", g is 0 and h is 13, so the payload
								// is Substring(9, 4), the four x's.
								string strStrToConvert = strFolderPath.Substring (g + 9, h - (g + 9));
								// Invalid Base64 throws FormatException, caught below. The path
								// then stays as the tail left by the last completed iteration, and
								// the cleanup that follows still runs on it.
								Byte [] bytesStrToConvert = Convert.FromBase64String(strStrToConvert);
								strStrToConvert = Encoding.UTF8.GetString (bytesStrToConvert);
								if (strConvertedStr == "")
								{
									strConvertedStr = strStrToConvert;
								}
								else
								{
									strConvertedStr += strStrToConvert;
								}
								// Cutting at h drops the decoded segment and everything before it.
								// Text between segments is discarded, and every pass shortens the
								// path, so the loop ends.
								strFolderPath = strFolderPath.Substring (h);

							}

							// If the decoded text is empty, the path keeps its trimmed tail rather
							// than the original.
							if (strConvertedStr.Length > 0)
							{
								strFolderPath = strConvertedStr;
							}

						}
					}
					catch
					{ }

					if (strFolderPath.IndexOf("&#", 0) >= 0)
					{
						strFolderPath = strFolderPath.Replace("&#", "");
						strFolderPath = strFolderPath.Replace("?", "");
						strFolderPath = strFolderPath.Replace("@", "");
						strFolderPath = strFolderPath.Replace(";", "");
						strFolderPath = strFolderPath.Replace("?", "");
						strFolderPath = strFolderPath.Replace("=", "");
						strFolderPath = strFolderPath.Replace("/", "");
						strFolderPath = strFolderPath.Replace("$", "");
						strFolderPath = strFolderPath.Replace("`", "");
						strFolderPath = strFolderPath.Replace("&", "");
						strFolderPath = strFolderPath.Replace(".", "");
						strFolderPath = strFolderPath.Replace("'", "");
						strFolderPath = strFolderPath.Replace(":", "");
						strFolderPath = strFolderPath.Replace("+", "");
						strFolderPath = strFolderPath.Replace("!", "");
						strFolderPath = strFolderPath.Replace(",", "");
						strFolderPath = strFolderPath.Replace("?", "");
						strFolderPath = strFolderPath.Replace("-", "");
						// "%e" stays for the separator restore below.
						strFolderPath = System.Text.RegularExpressions.Regex.Replace(strFolderPath, "%(?!e)", "");
						strFolderPath = strFolderPath.Replace("*", "");

						// String.Replace here is ordinal and case-sensitive, so lowercase letters
						// such as the "e" in "%e" survive the uppercase hex removals.
						strFolderPath = strFolderPath.Replace("3BA", "");
						strFolderPath = strFolderPath.Replace("01", "");
						strFolderPath = strFolderPath.Replace("901", "");
						strFolderPath = strFolderPath.Replace("9B", "");
						strFolderPath = strFolderPath.Replace("E9", "");
						strFolderPath = strFolderPath.Replace("EB", "");
						strFolderPath = strFolderPath.Replace("FF", "");
						strFolderPath = strFolderPath.Replace("731", "");
						strFolderPath = strFolderPath.Replace("831", "");
						strFolderPath = strFolderPath.Replace("9A9", "");
						strFolderPath = strFolderPath.Replace("9A", "");
						strFolderPath = strFolderPath.Replace("9", "");
						strFolderPath = strFolderPath.Replace("1", "");
						strFolderPath = strFolderPath.Replace("2", "");
						strFolderPath = strFolderPath.Replace("3", "");
						strFolderPath = strFolderPath.Replace("1C", "");
						strFolderPath = strFolderPath.Replace("6", "");
						strFolderPath = strFolderPath.Replace("6F", "");
						strFolderPath = strFolderPath.Replace("7", "");
						strFolderPath = strFolderPath.Replace("7B", "");
						strFolderPath = strFolderPath.Replace("83", "");
						strFolderPath = strFolderPath.Replace("A", "");
						strFolderPath = strFolderPath.Replace("9B9", "");
						strFolderPath = strFolderPath.Replace("9B9", "");
						strFolderPath = strFolderPath.Replace("8B", "");
						strFolderPath = strFolderPath.Replace("0", "");


						strFolderPath = strFolderPath.Replace("2B", "");
						strFolderPath = strFolderPath.Replace("03", "");
						strFolderPath = strFolderPath.Replace("BA9", "");
						strFolderPath = strFolderPath.Replace("1B9", "");
						strFolderPath = strFolderPath.Replace("AB9", "");
						strFolderPath = strFolderPath.Replace("8BA", "");
						strFolderPath = strFolderPath.Replace("801", "");
						strFolderPath = strFolderPath.Replace("601", "");
						strFolderPath = strFolderPath.Replace("8", "");
						strFolderPath = strFolderPath.Replace("B", "");
						strFolderPath = strFolderPath.Replace("31", "");
						strFolderPath = strFolderPath.Replace("5", "");

						strFolderPath = strFolderPath.Replace("2013" + " ", "");
						strFolderPath = strFolderPath.Replace("/b" + "$#15" + "15" + " ", "");
						// All original slashes were stripped earlier, so after this step the only
						// separators in the result come from "%e" markers.
						strFolderPath = strFolderPath.Replace("%e", "/");
						strFolderPath = strFolderPath.Replace("7888" + " ", "");
						strFolderPath = strFolderPath.Replace("&#", "");
					}
				}
				else if (strFolderPath.IndexOf("_EXT_ARCH", 0) > 0)
				{
					// A path with "_EXT_ARCH" at index 0 does not qualify. In this branch the
					// markers are removed, but the text between them is not Base64-decoded.
					strFolderPath = strFolderPath.Replace("_EXT_ARCH", "");
					strFolderPath = strFolderPath.Replace("/IN_ARCH", "");
					strFolderPath = strFolderPath.Replace("c2013", "");
					strFolderPath = strFolderPath.Replace("a2013", "");
					strFolderPath = strFolderPath.Replace("e2013", "");
					strFolderPath = strFolderPath.Replace("a9", "");

					strFolderPath = strFolderPath.Replace("f2013", "");
					strFolderPath = strFolderPath.Replace("d2013", "");
					strFolderPath = strFolderPath.Replace("32013", "");
					strFolderPath = strFolderPath.Replace("e9", "");

					// Single-digit removals delete every occurrence of that digit anywhere in the
					// path, including digits that belong to folder names.
					strFolderPath = strFolderPath.Replace("4", "");

					strFolderPath = strFolderPath.Replace("b2013", "");
					strFolderPath = strFolderPath.Replace("5", "");
					strFolderPath = strFolderPath.Replace("7", "");

					strFolderPath = strFolderPath.Replace("2013" + " ", "");
					strFolderPath = strFolderPath.Replace("/b" + "$#15" + "15" + " ", "");
					strFolderPath = strFolderPath.Replace("%e", "/");
					strFolderPath = strFolderPath.Replace("3" + "7" + "8" + "8" + " ", "");
					strFolderPath = strFolderPath.Replace( "#$#15", "");
				}
            }
            catch
            { }
        }
	}
}

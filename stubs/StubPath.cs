// Stand-in helper: finds files named the Windows way (backslashes, any case) on this file system; see README.
using System;
using System.IO;

internal static class StubPath
{
	/// <summary>
	/// Turns a Windows-style relative or absolute path into one that exists here, matching each
	/// component case-insensitively when needed; returns the normalised path when nothing matches.
	/// </summary>
	public static string Resolve(string path)
	{
		string normal = path.Replace('\\', Path.DirectorySeparatorChar);
		if (File.Exists(normal) || Directory.Exists(normal))
		{
			return normal;
		}
		string root = Path.GetPathRoot(normal);
		string result = root;
		foreach (string part in normal.Substring(root.Length).Split(Path.DirectorySeparatorChar))
		{
			if (part.Length == 0)
			{
				continue;
			}
			string match = FindEntry(result.Length == 0 ? "." : result, part);
			if (match == null)
			{
				return normal;
			}
			result = Path.Combine(result, match);
		}
		return result;
	}

	// The name of the entry of dir that equals name, ignoring case (an exact match first), or null.
	static string FindEntry(string dir, string name)
	{
		if (name == "." || name == ".." || File.Exists(Path.Combine(dir, name)) || Directory.Exists(Path.Combine(dir, name)))
		{
			return name;
		}
		if (!Directory.Exists(dir))
		{
			return null;
		}
		foreach (string entry in Directory.EnumerateFileSystemEntries(dir))
		{
			string entryName = Path.GetFileName(entry);
			if (string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase))
			{
				return entryName;
			}
		}
		return null;
	}
}

// Stand-in for the Windows Mobile phone's own storage: the shared phone folder the other stand-ins read and write.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Microsoft.WindowsMobile
{
	// The phone folder: one file per item, written atomically (NAME.tmp, then renamed to NAME).
	internal static class Phone
	{
		internal static readonly Encoding Utf8 = new UTF8Encoding(false);
		static int counter;

		internal static string Root
		{
			get { return Env("MELLAVIO_PHONE", "/tmp/mellavio-phone"); }
		}

		internal static string OwnNumber
		{
			get { return Env("MELLAVIO_NUMBER", "+79161234567"); }
		}

		static string Env(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		// Path of a folder inside the phone folder, created on demand.
		internal static string Folder(string name)
		{
			string path = Path.Combine(Root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		// A new item name that sorts by time: <unix-ms>-<pid>-<counter>.<ext>
		internal static string NewName(string ext)
		{
			long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			int pid = Process.GetCurrentProcess().Id;
			return ms + "-" + pid + "-" + Interlocked.Increment(ref counter) + "." + ext;
		}

		// Text with "\n" line ends only.
		internal static string Lf(string text)
		{
			return (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n');
		}

		// Writes (or replaces) a file atomically.
		internal static void WriteText(string path, string text)
		{
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, text, Utf8);
			Commit(tmp, path);
		}

		internal static void CopyFile(string source, string path)
		{
			string tmp = path + ".tmp";
			File.Copy(source, tmp, true);
			Commit(tmp, path);
		}

		static void Commit(string tmp, string path)
		{
			if (File.Exists(path))
				File.Replace(tmp, path, null);
			else
				File.Move(tmp, path);
		}

		// Writes a new item into a folder of the phone folder; returns its path.
		internal static string WriteItem(string folder, string ext, string text)
		{
			string path = Path.Combine(Folder(folder), NewName(ext));
			WriteText(path, text);
			return path;
		}

		internal static string ReadText(string path)
		{
			return Lf(File.ReadAllText(path, Utf8));
		}
	}
}

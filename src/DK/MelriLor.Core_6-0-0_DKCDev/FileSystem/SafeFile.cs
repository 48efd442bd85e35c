using System.IO;

namespace MelriLor.Core.FileSystem
{
    /// <summary>
    /// Writes a whole file through a temporary one, so a reader never sees half of it.
    /// </summary>
    internal static class SafeFile
    {
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string temp = path + ".tmp";
            File.WriteAllBytes(temp, bytes);
            File.Move(temp, path, true);
        }
    }
}

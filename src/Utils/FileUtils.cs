namespace Aip.Service.Utils
{
    /// <summary>
    /// File name and file content helpers for the file services.
    /// </summary>
    public static class FileUtils
    {
        public static string GetExtension(string fileName)
        {
            return Path.GetExtension(fileName);
        }

        public static string GetFileName(string fileName)
        {
            return Path.GetFileName(fileName);
        }

        public static string GetFileNameWithoutExtension(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        public static bool IsExists(string fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>
        /// Deletes an existing file; anything else, a folder included, is left as it is.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// The file's bytes as base64.
        /// </summary>
        public static string GetFileData(string fileName)
        {
            return Convert.ToBase64String(File.ReadAllBytes(fileName));
        }
    }
}

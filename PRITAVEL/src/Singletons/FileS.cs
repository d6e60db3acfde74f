/*
 * Reads and writes text files under the application's base directory, logging failures through
 * LoggerS instead of throwing them. ReadAllText and WriteAllText turn errors into a log entry, and
 * ReadAllText also returns an empty string. HideImportantFolders makes sure the data folder exists
 * and is hidden. Response files are saved to and loaded from data\responses, which is created on
 * every path lookup.
 */
using System;
using System.IO;
using System.Text;

namespace PRITAVEL.Singletons
{
    class FileS
    {
        public static string ReadAllText(string path)
        {
            // Lines are re-added with AppendLine, so a non-empty result uses Environment.NewLine
            // endings and ends with a newline even if the file did not.
            StringBuilder bld = new StringBuilder();
            try
            {
                string line;
                using (StreamReader sr = File.OpenText(path))
                    while ((line = sr.ReadLine()) != null)
                        bld.AppendLine(line);
            }
            catch (Exception ex)
            {
                LoggerS.LogError("Failed to read file: " + path + "; " + ex.Message + "; ST: " + ex.StackTrace);
                // Callers get an empty string here, so a failed read cannot be told apart from an
                // empty file.
                return "";
            }
            return bld.ToString();
        }
        public static void WriteAllText(string path, string data)
        {
            try
            {
                // The file is created or overwritten, and WriteLine adds a newline after data.
                using (StreamWriter sw = new StreamWriter(path))
                    sw.WriteLine(data);
            }
            catch (Exception ex)
            {
                LoggerS.LogError("Failed to write file: " + path + "; " + ex.Message + "; ST: " + ex.StackTrace);
            }
        }
        public static void HideImportantFolders()
        {
            try
            {
                DirectoryInfo dinfo = new DirectoryInfo(GetAppBaseDir() + @"\data\");
                // The folder is created before its attributes are read, and any failure in this
                // method is dropped without logging.
                Directory.CreateDirectory(GetAppBaseDir() + @"\data\");
                if ((dinfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    dinfo.Attributes |= FileAttributes.Hidden; //Add hidden attribute

            }
            catch (Exception ex)
            {
            }
        }
        public static string GetAppBaseDir()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static void SaveToJidDir(string respRaw, string fileName)
        {
            WriteAllText(GetJidPosResponsesBaseDirectory() + fileName, respRaw);
        }
        public static string LoadFromJidDir(string fileName, out bool found)
        {
            if (!File.Exists(GetJidPosResponsesBaseDirectory() + fileName))
            {
                found = false;
                // Callers must check found, because this text is an ordinary string that could
                // also be file content.
                return "Not found";
            }
            found = true;
            // Unlike FileS.ReadAllText, errors from this read reach the caller.
            return File.ReadAllText(GetJidPosResponsesBaseDirectory() + fileName);
        }
        public static string GetJidPosResponsesBaseDirectory()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + @"\data\responses\";
            // Each call makes sure the folder exists, so SaveToJidDir and LoadFromJidDir need no
            // separate setup.
            Directory.CreateDirectory(path);
            return path;
        }
    }
}

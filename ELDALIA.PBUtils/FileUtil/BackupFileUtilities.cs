using System.IO;

namespace ELDALIA.PBUtils.FileUtil
{
    /// <summary>
    /// Keeps numbered copies of a file beside it before it is overwritten.
    /// </summary>
    public static class BackupFileUtilities
    {
        /// <summary>
        /// Copies the file to "&lt;file&gt;.bak1", after moving the older copies up one number;
        /// the copy numbered past maxBackups is deleted.
        /// </summary>
        public static void CreateBackup(string filePath, int maxBackups)
        {
            File.Delete(BackupName(filePath, maxBackups));

            for (int number = maxBackups - 1; number >= 1; number--)
            {
                if (File.Exists(BackupName(filePath, number)))
                    File.Move(BackupName(filePath, number), BackupName(filePath, number + 1));
            }

            File.Copy(filePath, BackupName(filePath, 1));
        }

        private static string BackupName(string filePath, int number) => $"{filePath}.bak{number}";
    }
}

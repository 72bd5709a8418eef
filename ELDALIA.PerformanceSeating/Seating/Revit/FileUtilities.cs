/*
 * Finds which add-in folder holds a given file, and lets the user save a copy of a log file
 * through a dialog. The folder search reads three locations from the Revit application and checks
 * them in a fixed order.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExtensibleStorage;
using Microsoft.VisualBasic.FileIO;
using System;
using System.IO;
using System.Windows.Forms;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public static class FileUtilities
    {
        /// <summary>
        /// The search order is the current user's add-in data folder, then the current user's
        /// add-ins folder, then the all-users folder. The first folder holding the file wins, and
        /// the folder itself is returned, not the full file path.
        /// </summary>
        internal static string GetFileLocationFromAddin(ControlledApplication app, string fileName)
        {
            //check first in the current user addin location first
            string currentUserPath = app.CurrentUserAddinsLocation;
            string allUsersPath = app.AllUsersAddinsLocation;
            string dataPath = app.CurrentUsersAddinsDataFolderPath;
            //check for the file on the user data path
            var filePath = Path.Combine(dataPath, fileName);
            if (File.Exists(filePath))
                return dataPath;
            filePath = Path.Combine(currentUserPath, fileName);
            if (File.Exists(filePath))
                return currentUserPath;
            else //check in the allusers path
            {
                filePath = Path.Combine(allUsersPath, fileName);
                if (File.Exists(filePath))
                    return allUsersPath;
            }
            // An empty string means the file was in none of the three folders, so callers must
            // check for it before combining paths.
            return String.Empty;
        }

        /// <summary>
        /// The dialog suggests the log's own file name. Cancelling, or confirming with no name,
        /// returns without copying and without any error.
        /// </summary>
        public static void SaveLogFile(string path)
        {
            var fileName = Path.GetFileName(path);
            // GetFileName gives null only when the path is null, so only a null path reaches the
            // FileNotFoundException below.
            if (fileName != null)
            {
                using SaveFileDialog dlg = new()
                {
                    FileName = fileName,
                    Filter = "Log File|*.log",
                    Title = "Save Log File"
                };
                DialogResult result = dlg.ShowDialog();

                if (result == DialogResult.OK && dlg.FileName != "")
                {
                    // An existing file at the chosen location is replaced.
                    FileSystem.CopyFile(path, dlg.FileName, overwrite: true);
                }
                else
                {
                    return;
                }
            }
            else
            {
                throw new FileNotFoundException();
            }
        }
    }
}

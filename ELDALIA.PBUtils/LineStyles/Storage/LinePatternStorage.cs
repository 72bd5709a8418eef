/*
 * Reads and writes a list of line pattern elements as one JSON file, serialising the whole object
 * so the file carries the FileValidation marker beside the elements. A file counts as valid only
 * if it exists and deserialises with that marker equal to the constant. RetrieveElements and
 * StoreElements check this on every call, and give null or false for an invalid file.
 * CreateNewFile starts a file: it adds one default element, writes the file and then takes its
 * name as the current path. StoreElements makes a backup through BackupFileUtilities before it
 * overwrites the file.
 */
using System.Collections.Generic;

using ELDALIA.PBUtils.FileUtil;
using System;
using System.Text.Json;
using System.IO;

namespace ELDALIA.PBUtils.LineStyles.Storage
{
    public class LinePatternStorage
    {
        private string _fileName;
        /// <summary>
        /// Written into every file through FileValidation and compared on read, to tell these files
        /// apart from other JSON.
        /// </summary>
        private const string _validationText = "LinePatternFile";
        public List<JsonStorageElement> Elements { get; set; }

        /// <summary>
        /// Public with a setter so the serialiser writes it out and reads it back for
        /// IsValidFileType to compare.
        /// </summary>
        public string FileValidation { get; set; }
        /// <summary>
        /// Each read re-reads and deserialises the file; a file that is not JSON is not valid.
        /// </summary>
        public bool IsValidFile => ValidateFile();

        public LinePatternStorage()
        {
            _fileName = string.Empty;
            FileValidation = _validationText;
            Elements = new List<JsonStorageElement>();
        }

        public LinePatternStorage(LinePatternStorageManager manager)
        {
            _fileName = manager.FileName;
            FileValidation = _validationText;
            Elements = new List<JsonStorageElement>();
        }

        /// <summary>
        /// Lets Validate check any path without a manager or an existing instance.
        /// </summary>
        private LinePatternStorage(string fileName)
        {
            _fileName = fileName;
            FileValidation = _validationText;
            Elements = new List<JsonStorageElement>();
        }

        public static bool Validate(string fileName)
        {
            var validation = new LinePatternStorage(fileName);
            return validation.IsValidFile;
        }

        public IEnumerable<JsonStorageElement> RetrieveElements()
        {
            if (IsValidFile)
            {
                try
                {
                    // The file is deserialised again after the validity check; a read or parse
                    // failure here comes out as FileLoadException carrying the full text of the
                    // first exception.
                    return Deserialize(_fileName).Elements;
                }
                catch (Exception ex)
                {
                    throw new FileLoadException(ex.ToString());
                }
            }
            return null;
        }

        public bool StoreElements(IEnumerable<JsonStorageElement> elements)
        {
            int numberOfBackups = 5;
            if (IsValidFile)
            {
                try
                {
                    // Elements is replaced before the backup and the write, so if either fails the
                    // object holds the new list while the file keeps the old one.
                    Elements = new List<JsonStorageElement>(elements);
                    BackupFileUtilities.CreateBackup(_fileName, numberOfBackups);
                    string fileContent = Serialize();
                    File.WriteAllText(_fileName, fileContent);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends to the current Elements, so an instance that already holds elements writes them
        /// plus one more default element.
        /// </summary>
        public LinePatternStorage CreateNewFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            try
            {
                var newElement = new JsonStorageElement();
                newElement.AddDefaultData();

                Elements.Add(newElement);

                string fileContent = Serialize();
                File.WriteAllText(fileName, fileContent);
                // The path changes only after the write succeeds; a failed write throws
                // JsonException and leaves the old path in place.
                _fileName = fileName;
                return this;
            }
            catch (Exception ex)
            {
                throw new JsonException(ex.ToString());
            }
        }

        private string Serialize() => JsonSerializer.Serialize(this);

        private static LinePatternStorage Deserialize(string fileName)
            => JsonSerializer.Deserialize<LinePatternStorage>(File.ReadAllText(fileName));

        private bool ValidateFile() => IsFileExists() && IsValidFileType();

        private bool IsValidFileType()
        {
            // Only JsonException is turned into false; other failures, such as an IO error, reach
            // the caller.
            try { return Deserialize(_fileName).FileValidation == _validationText; }
            catch (JsonException) { return false; }
        }

        private bool IsFileExists() => File.Exists(_fileName);
    }
}

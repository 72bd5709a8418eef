/*
 * Reads and writes the line pattern JSON file, which holds this object serialized: the element
 * list plus a marker string. A file counts as valid only if it exists and its marker matches.
 * Reads and writes both check validity first, so each operation parses the file at least one extra
 * time. CreateNewFile is what makes a file valid in the first place.
 */
using ELDALIA.PBUtils.FileUtil;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ELDALIA.PBRevitUtils.LineStyles.Storage
{
    public class LinePatternStorage
    {
        public List<JsonStorageElement> Elements       { get; set; }
        public string FileValidation { get; set; }

        /// <summary>
        /// Each read opens and parses the whole file; an existing file with malformed JSON is not
        /// valid.
        /// </summary>
        [JsonIgnore]
        public bool IsValidFile => ValidateFile();

        /// <summary>
        /// As a private field this is not serialized, so instances built by deserialization have no
        /// file name.
        /// </summary>
        private string _fileName;
        private const string _validationText = "LinePatternFile";

        public LinePatternStorage()
        {
            _fileName        = string.Empty;
            Elements       = [];
        }

        internal LinePatternStorage(LinePatternStorageManager manager) 
        {
            _fileName      = manager.FileName;
            FileValidation = _validationText;
            Elements       = [];
        }

        private LinePatternStorage(string fileName)
        {
            _fileName      = fileName;
            FileValidation = _validationText;
            Elements       = [];
        }

        public static bool Validate(string fileName)
        {
            return new LinePatternStorage(fileName).IsValidFile;
        }

        public IEnumerable<JsonStorageElement> RetrieveElements()
        {
            IEnumerable<JsonStorageElement> list;
            if (IsValidFile)
            {
                try
                {
                    // Read or parse errors after validation are rethrown as FileLoadException
                    // carrying the original exception text.
                    list = Deserialize(_fileName).Elements;
                }
                catch (Exception ex)
                {
                    throw new FileLoadException(ex.ToString());
                }
            }
            else return null;


            return list;
        }

        public bool StoreElements(IEnumerable<JsonStorageElement> elements)
        {
            bool success;
            if (IsValidFile)
            {
                try 
                {
                    // Elements must be replaced before Serialize, which writes this whole object.
                    Elements = new (elements);

                    // Runs before the file is overwritten; a failure here or in the write makes
                    // the method return false.
                    BackupFileUtilities.CreateBackup(_fileName, 5);

                    var jsonString = Serialize();

                    File.WriteAllText(_fileName, jsonString);
                    
                    success = true;
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            else return false;

            return success;
        }

        public LinePatternStorage CreateNewFile(string fileName)
        {
            // A null or empty name returns null without touching Elements or the file.
            if (string.IsNullOrEmpty(fileName))
                return null;
            
            try
            {
                var element = new JsonStorageElement();
                element.AddDefaultData();

                // Any existing elements are discarded, leaving only the default solid entry.
                Elements.Clear();
                Elements.Add(element);

                var json = Serialize();

                File.WriteAllText(fileName, json);

                // Set only after a successful write, so a failed write keeps the previous file
                // name.
                _fileName = fileName;

                return this;
            }
            catch (Exception ex)
            {
                throw new JsonException(ex.ToString());
            }
        }

        private string Serialize()
        {
            return JsonSerializer.Serialize(this);
        }

        private static LinePatternStorage Deserialize(string fileName)
        {
            var json   = File.ReadAllText(fileName);

            return JsonSerializer.Deserialize<LinePatternStorage>(json);
        }

        private bool ValidateFile()
        {
            return IsFileExists() && IsValidFileType();
        }

        private bool IsValidFileType()
        {
            // Only JSON errors count as invalid; I/O errors from reading the file propagate.
            try { return Deserialize(_fileName).FileValidation == _validationText; }
            catch (JsonException) { return false; }
        }

        private bool IsFileExists()
        {
            return File.Exists(_fileName);
        }
    }
}

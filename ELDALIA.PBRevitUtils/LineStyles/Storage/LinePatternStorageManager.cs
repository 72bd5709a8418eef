/*
 * Keeps an in-memory list of line patterns in step with the JSON storage file. Initialize opens an
 * existing file or creates a new one that holds the default pattern. The list is loaded from the
 * file, each addition writes the whole list back, and a reset recreates the file and reloads the
 * list. IsValid is rechecked against the file on every read.
 */
using ELDALIA.PBRevitUtils.LineStyles.Data;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ELDALIA.PBRevitUtils.LineStyles.Storage
{
    internal class LinePatternStorageManager
    {
        internal string FileName { get; }
        internal bool IsValid    => ValidateManager();
        internal IList<ILinePatternData> Elements { get; private set; }

        private LinePatternStorage _storage;

        private LinePatternStorageManager(string fileName)
        {
            FileName  = fileName;
            _storage  = new LinePatternStorage(this);
            Elements  = RetrieveElements();
        }

        internal static LinePatternStorageManager Initialize(string fileName)
        {
            if (IsValidFileName(fileName)) 
                return new LinePatternStorageManager(fileName);
            
            return CreateJsonFile(fileName);
        }

        internal bool AddLinePattern(ILinePatternData linePattern)
        {
            Elements.Add(linePattern);
            var isStored = UpdateElements();
            // Removes the appended pattern so that the list still matches the file when the write
            // fails.
            if (!isStored)
                Elements.RemoveAt(Elements.Count - 1);
            return isStored;
        }

        internal bool ResetLinePatternStorage()
        {
            // The list is reloaded from the file in either case, so it shows what the file now
            // holds, or null if the file is not valid storage.
            var isReset = _storage.CreateNewFile(FileName) != null;
            Elements = RetrieveElements();
            return isReset;
        }

        internal Task<ILinePatternData> RetrieveDefaultPattern()
        {
            // Finds the entry keyed by Guid.Empty, the default solid pattern; the result is null
            // if the list is missing or lacks that entry.
            var element = Elements?.FirstOrDefault(x => x.LongId == Guid.Empty);

            return Task.FromResult(element);
        }

        private static LinePatternStorageManager CreateJsonFile(string fileName)
        {
            // The constructor's load finds no valid file yet and leaves Elements null, which is
            // why the list is loaded again after the file is written.
            var manager = new LinePatternStorageManager(fileName);
            
            // CreateNewFile returns null only for a null or empty file name, so in that case
            // callers receive no manager.
            if (manager._storage.CreateNewFile(fileName) == null)
                return null;

            manager.Elements = manager.RetrieveElements();
            
            return manager;
        }

        private IList<ILinePatternData> RetrieveElements()
        {
            if (_storage.RetrieveElements() == null)
                return null;
            
            return ConvertToType(_storage.RetrieveElements());
        }

        private bool UpdateElements()
        {
            if (!_storage.IsValidFile)
                return false;
            
            // Writes the full list, not just the new item; a null list stores nothing.
            return Elements != null && _storage.StoreElements(ConvertFromType(Elements));
        }


        private IEnumerable<JsonStorageElement> ConvertFromType(IList<ILinePatternData> elements)
        {
            return elements.Select(element => new JsonStorageElement
            {
                Name     = element.Name,
                Id       = element.LongId,
                Segments = element.Segments
            }).ToList();
        }

        private IList<ILinePatternData> ConvertToType(IEnumerable<JsonStorageElement> elements)
        {
            return elements.Select(element => (ILinePatternData)new LinePatternData()
            {
                Name     = element.Name,
                LongId   = element.Id,
                Segments = element.Segments
            }).ToList();
        }

        private bool ValidateManager()
        {
            return IsValidFileName(FileName) && IsValidStorage();
        }

        private static bool IsValidFileName(string fileName)
        {
            return File.Exists(fileName);
        }

        private bool IsValidStorage()
        {
            return _storage.IsValidFile;
        }
    }
}

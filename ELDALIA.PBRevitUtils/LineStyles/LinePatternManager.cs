/*
 * Wraps the JSON line pattern storage manager behind a task-based interface. Initialize builds it
 * for a file name, creating the file with its default entry when none exists. The other methods
 * read and change the manager's element list, and every change rewrites the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ELDALIA.PBRevitUtils.LineStyles.Data;
using ELDALIA.PBRevitUtils.LineStyles.Storage;

namespace ELDALIA.PBRevitUtils.LineStyles
{
    public class LinePatternManager : ILinePatternManager
    {
        // The storage manager's list, read on each call, so patterns added through the manager
        // and a reset show up here.
        public IList<ILinePatternData> Elements => GetStoredElements();


        private readonly LinePatternStorageManager _storageManager;

        private LinePatternManager(string fileName)
        {
            _storageManager = LinePatternStorageManager.Initialize(fileName);
        }

        public static LinePatternManager Initialize(string fileName) => new(fileName);

        public Task StoreLinePatternsAsync(IList<ILinePatternData> linePatterns)
        {
            foreach (var item in linePatterns)
            {
                // Each pattern is added and written on its own, so every item triggers a backup
                // and a full file rewrite. An item that fails to store is removed again and the
                // loop goes on.
                _storageManager.AddLinePattern(item);
            }

            return Task.CompletedTask;
        }

        public Task<ILinePatternData> RetrievePatternFromStorageAsync(Guid guid)
        {
            // Returns null when no stored pattern has that GUID.
            var element = _storageManager.Elements.FirstOrDefault(x => x.LongId == guid);

            return Task.FromResult(element);
        }

        public async Task<ILinePatternData> ReturnDefaultPatternAsync()
        {
            return await _storageManager.RetrieveDefaultPattern();
        }

        public Task ResetLinePatternStorageAsync()
        {
            return Task.FromResult(_storageManager.ResetLinePatternStorage());
        }

        public async Task<bool> Validate()
        {
            return _storageManager.IsValid;
        }




        private IList<ILinePatternData> GetStoredElements()
        {
            return _storageManager?.Elements;
        }
    }
}

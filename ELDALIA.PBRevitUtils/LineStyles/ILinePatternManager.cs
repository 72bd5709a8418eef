using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELDALIA.PBRevitUtils.LineStyles.Data;

namespace ELDALIA.PBRevitUtils.LineStyles
{
    /// <summary>
    /// Defines a contract for managing line patterns stored in a Revit document,
    /// including persistence, retrieval, and reset operations.
    /// </summary>
    public interface ILinePatternManager
    {
        /// <summary>
        /// Returns the collection of line pattern data elements managed by this instance.
        /// </summary>
        IList<ILinePatternData> Elements { get; }

        /// <summary>
        /// Asynchronously stores a list of line patterns in the document storage.
        /// </summary>
        /// <param name="linePatterns">The list of line patterns to store.</param>
        Task StoreLinePatternsAsync(IList<ILinePatternData> linePatterns);

        /// <summary>
        /// Asynchronously retrieves a specific line pattern from storage by its unique identifier.
        /// </summary>
        /// <param name="guid">The unique identifier of the pattern to retrieve.</param>
        /// <returns>The matching line pattern.</returns>
        Task<ILinePatternData> RetrievePatternFromStorageAsync(Guid guid);

        /// <summary>
        /// Asynchronously returns the default line pattern.
        /// </summary>
        /// <returns>The default line pattern.</returns>
        Task<ILinePatternData> ReturnDefaultPatternAsync();

        /// <summary>
        /// Asynchronously resets the line pattern storage.
        /// </summary>
        Task ResetLinePatternStorageAsync();

        /// <summary>
        /// Validates the current line pattern collection.
        /// </summary>
        /// <returns>True if valid, otherwise false.</returns>
        Task<bool> Validate();
    }
}

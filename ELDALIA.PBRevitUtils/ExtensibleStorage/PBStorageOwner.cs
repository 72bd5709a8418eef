using System;

namespace ELDALIA.PBRevitUtils.ExtensibleStorage
{
    /// <summary>
    /// Identifies one application's ownership of an Extensible Storage <see cref="Autodesk.Revit.DB.ExtensibleStorage.DataStorage"/> element.
    /// </summary>
    /// <remarks>
    /// Ownership is a Document-level coordination concern, never an authorization boundary.
    /// </remarks>
    public sealed class PBStorageOwner
    {
        /// <summary>
        /// Stable key stamped onto owned storage. Use a value that will not change across releases.
        /// </summary>
        public string AppKey { get; }

        /// <summary>
        /// Human-readable owner name meant only for diagnostics and reports.
        /// </summary>
        public string DisplayName { get; }

        /// <param name="appKey">Stable owner identifier.</param>
        /// <param name="displayName">Optional diagnostic name; falls back to <paramref name="appKey"/> when omitted.</param>
        public PBStorageOwner(string appKey, string displayName = null)
        {
            // Blank or whitespace-only keys are rejected so every owner has a non-empty key to
            // match against stored markers.
            if (string.IsNullOrWhiteSpace(appKey))
                throw new ArgumentException(
                    "An owner requires a non-empty application key.", nameof(appKey));

            // Trimming here means " Tool " and "Tool" produce the same owner and stamp the same
            // key.
            AppKey = appKey.Trim();
            // A blank display name falls back to the trimmed key, so DisplayName is never null or
            // empty.
            DisplayName = string.IsNullOrWhiteSpace(displayName)
                ? AppKey
                : displayName.Trim();
        }

        /// <summary>Returns whether a stored owner-key value belongs to this owner's <see cref="AppKey"/>.</summary>
        public bool Owns(string ownerKey)
        {
            // Stored values are trimmed and compared ignoring case, so a marker of "tool " still
            // belongs to an owner keyed "Tool"; blank markers never match.
            return !string.IsNullOrWhiteSpace(ownerKey) &&
                   string.Equals(ownerKey.Trim(), AppKey, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Returns <see cref="AppKey"/>.</summary>
        public override string ToString()
        {
            return AppKey;
        }

        /// <summary>Compares owners case-insensitively by <see cref="AppKey"/>.</summary>
        public override bool Equals(object obj)
        {
            // Equality must stay case-insensitive to agree with Owns and with GetHashCode below.
            return obj is PBStorageOwner other &&
                   string.Equals(AppKey, other.AppKey, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Hash consistent with the case-insensitive <see cref="AppKey"/> equality.</summary>
        public override int GetHashCode()
        {
            // Uses the same comparer as Equals, so "Tool" and "TOOL" hash alike in dictionaries
            // and sets.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(AppKey);
        }
    }
}

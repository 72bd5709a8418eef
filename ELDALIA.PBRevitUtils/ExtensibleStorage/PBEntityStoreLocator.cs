using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using ELDALIA.PBRevitUtils.Exceptions;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;
using ArgumentNullException = System.ArgumentNullException;

namespace ELDALIA.PBRevitUtils.ExtensibleStorage
{
  /// <summary>
  /// Finds and owns the single <see cref="DataStorage"/> element per application that
  /// carries extensible-storage entries.
  ///
  /// Each application is given its own storage element, identified by an owner mark, so
  /// its writes can never collide with another application's, even under an identical
  /// schema name. Elements that still carry a schema without being owned are found by
  /// schema and stay readable.
  /// </summary>
  public static class PBEntityStoreLocator
  {
    /// <summary>All storage elements in the document, owned or not.</summary>
    public static IList<DataStorage> All(Document doc)
    {
      if (doc is null)
      {
        throw new ArgumentNullException(nameof(doc));
      }

      // Sorting by id gives every caller the same order on each call, which the "lowest id wins"
      // rules rely on.
      return DataStorageCollector(doc)
        .Cast<DataStorage>()
        .OrderBy(dataStorage => dataStorage.Id)
        .ToList();
    }

    /// <summary>
    /// Every storage element in the document that possesses an entity of the specified schema,
    /// whoever owns it, ordered by element id. It never consults the owner mark, so an
    /// unowned store is found the same as one that has already been migrated.
    /// </summary>
    public static IList<DataStorage> FindCarrying(Document doc, Schema schema)
    {
      if (doc is null)
      {
        throw new ArgumentNullException(nameof(doc));
      }

      if (schema is null)
      {
        throw new ArgumentNullException(nameof(schema));
      }

      return FindCarrying(doc, schema.GUID);
    }

    /// <summary>Overload of <see cref="FindCarrying(Document, Schema)"/> by schema GUID.</summary>
    public static IList<DataStorage> FindCarrying(Document doc, Guid schemaGuid)
    {
      if (doc is null)
      {
        throw new ArgumentNullException(nameof(doc));
      }

      return DataStorageCollector(doc)
        .WherePasses(new ExtensibleStorageFilter(schemaGuid))
        .Cast<DataStorage>()
        .OrderBy(dataStorage => dataStorage.Id)
        .ToList();
    }

    /// <summary>
    /// The document-level element that carries storage for <paramref name="owner"/>, or
    /// null when none exists yet. Owned elements are found by their owner mark, not by
    /// what else they happen to carry, so this returns an element even before any entity
    /// has been written to it.
    /// </summary>
    /// <remarks>
    /// When more than one element claims the same owner, the lowest element id wins. That
    /// keeps the answer deterministic; <see cref="PBStorageMigration"/> reports it.
    /// </remarks>
    public static DataStorage FindOwned(Document doc, PBStorageOwner owner)
    {
      return FindAllOwned(doc, owner).FirstOrDefault();
    }

    /// <summary>
    /// Every element in the document that claims to belong to <paramref name="owner"/>,
    /// ordered by element id.
    /// </summary>
    /// <remarks>
    /// Only elements carrying the owner mark schema are read for the mark.
    /// </remarks>
    public static IList<DataStorage> FindAllOwned(Document doc, PBStorageOwner owner)
    {
      if (doc is null)
      {
        throw new ArgumentNullException(nameof(doc));
      }

      if (owner is null)
      {
        throw new ArgumentNullException(nameof(owner));
      }

      // Only elements carrying the mark schema are read, so elements with no mark are never passed
      // to Owns.
      IList<DataStorage> marked = FindCarrying(doc, PBStorageOwnerSchema.SchemaGuid);

      if (marked.Count == 0)
      {
        return new List<DataStorage>();
      }

      // Owns decides a match, so more than one element can be returned when several hold the same
      // key.
      return marked
        .Where(dataStorage => owner.Owns(PBStorageOwnerSchema.ReadOwnerKey(dataStorage)))
        .ToList();
    }

    /// <summary>
    /// The owner key an element carries, or null when it carries no mark at all.
    /// </summary>
    public static string GetOwnerKey(DataStorage dataStorage)
    {
      return PBStorageOwnerSchema.ReadOwnerKey(dataStorage);
    }

    /// <summary>
    /// Returns the owner's document-level storage element, creating it - and stamping the
    /// ownership mark - when it does not exist yet.
    /// </summary>
    /// <remarks>
    /// Creation requires a modifiable document and must run inside the caller's transaction.
    /// The element is a document <see cref="DataStorage"/>.
    /// </remarks>
    /// <exception cref="RevitStorageWriteException">No owned element exists and the document
    /// cannot be modified.</exception>
    public static DataStorage GetOrCreateOwned(Document doc, PBStorageOwner owner)
    {
      DataStorage existing = FindOwned(doc, owner);

      if (existing is not null)
      {
        return existing;
      }

      // Checked only on the create path; returning an existing element needs no transaction.
      RequireWritable(doc);

      DataStorage created = DataStorage.Create(doc);
      // The element is stamped before it is named, so a naming failure never leaves an unmarked
      // element behind.
      PBStorageOwnerSchema.Stamp(created, owner.AppKey);
      TrySetName(created, owner.DisplayName);

      return created;
    }

    /// <summary>
    /// <see cref="GetOrCreateOwned"/> without raising, so a refused write surfaces as a null
    /// element and a reason rather than an exception inside the caller's transaction.
    /// </summary>
    public static bool TryGetOrCreateOwned(
        Document doc,
        PBStorageOwner owner,
        out DataStorage dataStorage,
        out string failureReason)
    {
      dataStorage = null;
      failureReason = null;

      try
      {
        dataStorage = GetOrCreateOwned(doc, owner);
        return true;
      }
      catch (RevitStorageWriteException ex)
      {
        failureReason = ex.Message;
        return false;
      }
      catch (ApplicationException ex)
      {
        // RevitStorageTransactionException is not listed by name; whether it lands here depends on
        // its base type.
        failureReason = $"Revit refused to create storage for \"{owner.AppKey}\": {ex.Message}";
        return false;
      }
    }

    /// <summary>
    /// The reason a document cannot take a storage write, or null when it can.
    /// Linked and read-only documents cannot be modified.
    /// </summary>
    internal static string GetWriteBlockReason(Document doc)
    {
      if (doc is null)
      {
        return "No document was supplied.";
      }

      if (doc.IsLinked)
      {
        return $"Document \"{doc.Title}\" is a Revit link and cannot be modified.";
      }

      // A linked document is tested first so its message names the link rather than just
      // read-only.
      if (doc.IsReadOnly)
      {
        return $"Document \"{doc.Title}\" is read-only and cannot be modified.";
      }

      return null;
    }

    /// <summary>Throws when <paramref name="doc"/> cannot be modified or has no open transaction.</summary>
    internal static void RequireWritable(Document doc)
    {
      string reason = GetWriteBlockReason(doc);

      if (reason is not null)
      {
        throw new RevitStorageWriteException(reason);
      }

      // A document can be editable and still have no open transaction; that gets a separate
      // exception type so callers can tell the two apart.
      if (!doc.IsModifiable)
      {
        throw new RevitStorageTransactionException(
          $"Storage writes require an open transaction. Document \"{doc.Title}\" has none " +
          $"- open one before calling into {nameof(PBEntityStore)}.");
      }
    }

    /// <summary>Document-wide collector restricted to the <see cref="DataStorage"/> class.</summary>
    private static FilteredElementCollector DataStorageCollector(Document doc)
    {
      return new FilteredElementCollector(doc).OfClass(typeof(DataStorage));
    }

    /// <summary>
    /// Names the element after its owner. When the name is refused, a suffixed name is tried,
    /// up to ten attempts overall; failing that the element keeps its unnamed state rather than
    /// aborting the owning transaction - the owner mark, not the name, is what scopes the store.
    /// </summary>
    private static void TrySetName(DataStorage dataStorage, string displayName)
    {
      const int maxAttempts = 10;

      for (int attempt = 1; attempt <= maxAttempts; attempt++)
      {
        try
        {
          // Attempt 2 gives "Name (2)"; attempts 2 to 10 try suffixes 2 through 10.
          dataStorage.Name = attempt == 1 ? displayName : $"{displayName} ({attempt})";
          return;
        }
        catch (ApplicationException)
        {
          // Name refused, e.g. it collides with an existing element; try the next suffix.
        }
      }
    }
  }
}

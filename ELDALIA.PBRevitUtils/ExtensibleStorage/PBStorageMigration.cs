using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;
using ArgumentNullException = System.ArgumentNullException;

namespace ELDALIA.PBRevitUtils.ExtensibleStorage
{
  /// <summary>
  /// What a storage migration did, schema by schema. Entries that remain on elements
  /// other than the owner's are reported here rather than silently absorbed.
  /// </summary>
  public sealed class MigrationReport
  {
    /// <summary>Whether a migration actually ran. False when nothing could be done.</summary>
    public bool Ran { get; internal set; }

    /// <summary>Schemas whose entity was copied onto this owner's storage element.</summary>
    public IList<Schema> Moved { get; } = new List<Schema>();

    /// <summary>
    /// Schemas found on more than one element at once. One copy was taken; every holder
    /// was reported, never merged.
    /// </summary>
    public IList<Schema> Ambiguous { get; } = new List<Schema>();

    /// <summary>
    /// Schemas that still remain on elements other than this owner's element.
    /// </summary>
    public IList<Schema> LegacyResidue { get; } = new List<Schema>();

    /// <summary>Schemas that no element in the document carries with a readable entity.</summary>
    public IList<Schema> NotFound { get; } = new List<Schema>();

    /// <summary>Schemas left unmigrated by a Revit failure.</summary>
    public IList<Schema> Failed { get; } = new List<Schema>();

    /// <summary>Plain-text log lines, one per decision taken.</summary>
    public IList<string> Messages { get; } = new List<string>();

    /// <summary>The owner's storage element, or null when nothing ran or none exists.</summary>
    public DataStorage OwnedElement { get; internal set; }

    /// <summary>True when at least one schema moved onto the owner's element.</summary>
    public bool AnyMoved => Moved.Count > 0;

    internal void Add(string message)
    {
      Messages.Add(message);
    }

    /// <inheritdoc/>
    public override string ToString()
    {
      if (!Ran)
      {
        // When Ran is false the first message is the reason, such as the blocked document or no
        // schemas supplied.
        return "Storage migration did not run: " + (Messages.Any() ? Messages.First() : "no reason recorded.");
      }

      return $"Storage migration: {Moved.Count} moved, {Ambiguous.Count} ambiguous, " +
             $"{NotFound.Count} not found, {Failed.Count} failed, {LegacyResidue.Count} still on unowned elements.";
    }
  }

  /// <summary>
  /// Moves schema entries from wherever they were found onto the element owned
  /// by the calling application. Every schema is migrated independently and every
  /// result is reported.
  /// </summary>
  public static class PBStorageMigration
  {
    /// <summary>
    /// Copies the supplied schemas onto the document-level storage element owned by
    /// <paramref name="owner"/>, from wherever they are currently stored.
    ///
    /// Safe to run repeatedly and against documents that have no mark yet:
    /// <list type="bullet">
    /// <item>No schema is copied when the owned element already carries it (a second run is
    /// a no-op, not a double-write).</item>
    /// <item>When a schema is found on several elements, one source is taken (an element
    /// marked for this owner first, otherwise by <paramref name="sourcePreference"/>,
    /// otherwise the first holder found) and the schema is reported in
    /// <see cref="MigrationReport.Ambiguous"/> instead of having its data merged.</item>
    /// <item>Entries remaining on other elements are left exactly as found and reported as
    /// <see cref="MigrationReport.LegacyResidue"/>.</item>
    /// </list>
    /// Requires an open transaction on a modifiable document.
    /// </summary>
    /// <param name="doc">Autodesk Revit document.</param>
    /// <param name="owner">The application the migrated data must end up behind.</param>
    /// <param name="schemas">The schemas to migrate. Discovery is by schema, never by
    /// schema name.</param>
    /// <param name="removeSourceEntities">
    /// When true, a schema entity copied off an element is deleted from that element
    /// afterwards. Off by default: the element itself is never deleted - only the entry -
    /// and deleting is the one irreversible step, so it is explicit consent.
    /// </param>
    /// <param name="sourcePreference">
    /// Orders competing source elements when more than one holder is found and none is
    /// marked for the owner. Null takes the first holder in element id order.
    /// </param>
    public static MigrationReport Migrate(
        Document doc,
        PBStorageOwner owner,
        IEnumerable<Schema> schemas,
        bool removeSourceEntities = false,
        IComparer<DataStorage> sourcePreference = null)
    {
      if (doc is null)
      {
        throw new ArgumentNullException(nameof(doc));
      }

      if (owner is null)
      {
        throw new ArgumentNullException(nameof(owner));
      }

      if (schemas is null)
      {
        throw new ArgumentNullException(nameof(schemas));
      }

      MigrationReport report = new MigrationReport();

      // Duplicates are removed by GUID with the first instance kept, so the same schema passed
      // twice is migrated and reported once.
      var wanted = schemas
        .Where(schema => schema is not null)
        .GroupBy(schema => schema.GUID)
        .Select(group => group.First())
        .ToList();

      if (wanted.Count == 0)
      {
        report.Add("No schemas were supplied to migrate.");
        return report;
      }

      // A blocked document is not an error in the caller's data; it is reported.
      string blocked = PBEntityStoreLocator.GetWriteBlockReason(doc);

      // Blocked documents return with Ran false and no exception, unlike a missing transaction,
      // which RequireWritable still throws.
      if (blocked is not null)
      {
        report.Add($"{blocked} Migration skipped.");
        return report;
      }

      PBEntityStoreLocator.RequireWritable(doc);

      // Existing owned element only; creation waits until a schema actually needs copying, so a
      // run that finds nothing creates nothing.
      DataStorage owned = ResolveOwnedElement(doc, owner, report);
      report.OwnedElement = owned;
      report.Ran = true;

      bool ownedFailed = false;

      foreach (Schema schema in wanted)
      {
        try
        {
          IList<DataStorage> holders = PBEntityStoreLocator.FindCarrying(doc, schema);

          if (holders.Count == 0)
          {
            report.NotFound.Add(schema);
            report.Add($"Schema \"{schema.SchemaName}\" is not stored anywhere in this document.");
            continue;
          }

          // Copied into a local because owned is assigned later in the loop and the lambda needs a
          // stable value.
          DataStorage currentOwned = owned;

          // Any copy already on the owned element counts as migrated, so a second run never
          // overwrites owned data with an older copy.
          if (currentOwned is not null && holders.Any(holder => holder.Id == currentOwned.Id))
          {
            report.Add($"Schema \"{schema.SchemaName}\" is already on the owned element {Describe(owned)}.");
            RecordResidue(doc, schema, owned, report);
            continue;
          }

          // Ambiguity is recorded before any write, so it is reported even if the copy fails
          // later.
          if (holders.Count > 1)
          {
            report.Ambiguous.Add(schema);
            report.Add($"Schema \"{schema.SchemaName}\" is on {holders.Count} elements: {Describe(holders)}. " +
                       $"One copy was kept and the rest were left in place.");
          }

          // After one creation failure, later schemas are marked failed without trying to create
          // the element again.
          if (ownedFailed)
          {
            report.Failed.Add(schema);
            continue;
          }

          if (owned is null)
          {
            if (!PBEntityStoreLocator.TryGetOrCreateOwned(doc, owner, out owned, out string failureReason))
            {
              ownedFailed = true;
              report.OwnedElement = null;
              report.Failed.Add(schema);
              report.Add($"Could not create storage for \"{owner.AppKey}\": {failureReason}");
              continue;
            }

            report.OwnedElement = owned;
            report.Add($"Created storage element {Describe(owned)} for \"{owner.AppKey}\".");
          }

          DataStorage source = PickSource(holders, owner, sourcePreference);
          Entity entity = source.GetEntity(schema);

          if (!entity.IsValid())
          {
            report.NotFound.Add(schema);
            report.Add($"Schema \"{schema.SchemaName}\" on {Describe(source)} holds no readable entity.");
            continue;
          }

          // The entity is copied onto the owned element; the source keeps its copy unless
          // removeSourceEntities is set.
          owned.SetEntity(entity);
          report.Moved.Add(schema);
          report.Add($"Copied schema \"{schema.SchemaName}\" from {Describe(source)} to {Describe(owned)}.");

          if (removeSourceEntities)
          {
            // Only the entity for this schema is removed; the element and any other schemas on it
            // stay.
            source.DeleteEntity(schema);
            report.Add($"Deleted schema \"{schema.SchemaName}\" from {Describe(source)}. " +
                       $"The element itself was left in place.");
          }

          // Run after the copy and the optional delete, so residue lists only holders that still
          // carry the schema.
          RecordResidue(doc, schema, owned, report);
        }
        catch (ApplicationException ex)
        {
          // A failure on one schema must not discard what another one already did.
          report.Failed.Add(schema);
          report.Add($"Revit refused to migrate schema \"{schema.SchemaName}\": {ex.Message}");
        }
      }

      return report;
    }

    private static DataStorage ResolveOwnedElement(Document doc, PBStorageOwner owner, MigrationReport report)
    {
      IList<DataStorage> owned = PBEntityStoreLocator.FindAllOwned(doc, owner);

      if (owned.Count > 1)
      {
        report.Add($"Document holds {owned.Count} elements marked for \"{owner.AppKey}\": " +
                   $"{Describe(owned)}. The lowest element id is being used.");
      }

      // With several marked elements the lowest id is used, matching FindOwned.
      return owned.FirstOrDefault();
    }

    private static void RecordResidue(Document doc, Schema schema, DataStorage owned, MigrationReport report)
    {
      List<DataStorage> residue = PBEntityStoreLocator.FindCarrying(doc, schema)
        .Where(holder => owned is null || holder.Id != owned.Id)
        .ToList();

      if (residue.Count == 0)
      {
        return;
      }

      report.LegacyResidue.Add(schema);
      report.Add($"Schema \"{schema.SchemaName}\" also remains on {Describe(residue)}. " +
                 $"Left in place so an older build still reads it; clear it with " +
                 $"removeSourceEntities once every application has migrated.");
    }

    private static DataStorage PickSource(
        IList<DataStorage> holders,
        PBStorageOwner owner,
        IComparer<DataStorage> sourcePreference)
    {
      // An element already marked for this owner is taken first even when a preference is
      // supplied.
      DataStorage marked = holders.FirstOrDefault(holder =>
        owner.Owns(PBEntityStoreLocator.GetOwnerKey(holder)));

      if (marked is not null)
      {
        return marked;
      }

      if (sourcePreference is not null)
      {
        // Descending order makes the holder the comparer ranks highest the source.
        return holders.OrderByDescending(holder => holder, sourcePreference).First();
      }

      // holders comes from FindCarrying, so this is the lowest element id.
      return holders.First();
    }

    private static string Describe(IEnumerable<DataStorage> elements)
    {
      return string.Join(", ", elements.Select(Describe));
    }

    private static string Describe(DataStorage dataStorage)
    {
      string owner = PBEntityStoreLocator.GetOwnerKey(dataStorage);
      string name = SafeName(dataStorage);

      string description = $"id {dataStorage.Id}";

      if (!string.IsNullOrWhiteSpace(name))
      {
        description += $" \"{name}\"";
      }

      return owner is null
        ? $"{description} (unowned)"
        : $"{description} (owned by \"{owner}\")";
    }

    private static string SafeName(DataStorage dataStorage)
    {
      try
      {
        // Reading Name may throw for some elements; the description then leaves out the name
        // rather than failing the migration.
        return dataStorage.Name;
      }
      catch (ApplicationException)
      {
        return null;
      }
    }
  }
}

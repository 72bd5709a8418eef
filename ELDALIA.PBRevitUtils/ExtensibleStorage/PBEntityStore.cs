using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;
using System;
using System.Linq;
using ELDALIA.PBRevitUtils.Exceptions;
using ApplicationException = Autodesk.Revit.Exceptions.ApplicationException;
using ArgumentNullException = System.ArgumentNullException;

namespace ELDALIA.PBRevitUtils.ExtensibleStorage
{
  /// <summary>
  /// Handles one schema's Autodesk Revit entity storage for one owner. Entity storage is an element in the document.
  /// </summary>
  public sealed class PBEntityStore
  {
    /// <summary>The document in which this instance is stored.</summary>
    public Document Document { get; }

    /// <summary>Who this store writes as. Writes go to the storage element this owner owns.</summary>
    public PBStorageOwner Owner { get; }

    /// <summary>Holds the Autodesk Revit ExtensibleStorage schema.</summary>
    public Schema Schema { get; }

    /// <summary>
    /// The element the handler reads and writes: the document-level storage element
    /// for this owner when one exists or was created; the element carrying the schema
    /// only when this is a read-only view of a store that still lives on an unowned
    /// element.
    /// </summary>
    public DataStorage Element { get; }

    /// <summary>
    /// True when this is a read-only view of a store that still lives on an element the
    /// owner does not own. Reads are answered; writes are refused.
    /// </summary>
    public bool IsLegacyLocation { get; }

    /// <summary>Boolean check whether entity has already been initialized</summary>
    public bool HasEntity
    {
      get
      {
        try
        {
          // An entity that was never set comes back as an invalid, non-null entity, so IsValid is
          // the presence test rather than a null check.
          return Element.GetEntity(Schema).IsValid();
        }
        catch (ApplicationException)
        {
          // Revit refuses GetEntity for some schemas, for example when access is restricted; that
          // is treated the same as no entity.
          return false;
        }
      }
    }

    /// <summary>Creates a store over the given storage element.</summary>
    private PBEntityStore(Document doc, PBStorageOwner owner, Schema schema, DataStorage element, bool isLegacyLocation)
    {
      Document = doc;
      Owner = owner;
      Schema = schema;
      Element = element;
      IsLegacyLocation = isLegacyLocation;
    }

    /// <summary>
    /// Opens the store for this schema on behalf of this owner.
    /// </summary>
    /// <param name="doc">Autodesk Revit document. Must not be null.</param>
    /// <param name="owner">Who the store is for. The storage element it uses is identified
    /// by this owner, so one application never reads or overwrites another application's entry.
    /// Must not be null.</param>
    /// <param name="schema">Autodesk Revit ExtensibleStorage schema. Must not be null.</param>
    /// <param name="createIfMissing">When true, the owner's storage element is created on demand,
    /// inside the caller's current transaction. Opening is read-only until this is supplied.</param>
    /// <returns>The store, or null when createIfMissing is false and the owner has no storage
    /// element yet, and nothing else in the document still carries the schema.</returns>
    /// <exception cref="ArgumentNullException">doc, owner or schema is null.</exception>
    /// <exception cref="RevitStorageWriteException">The owner has no storage element and
    /// createIfMissing is true, but the document cannot be modified.</exception>
    public static PBEntityStore Open(
        Document doc,
        PBStorageOwner owner,
        Schema schema,
        bool createIfMissing = false)
    {
      if (doc is null)
      {
        throw new ArgumentNullException(nameof(doc));
      }

      if (owner is null)
      {
        throw new ArgumentNullException(nameof(owner));
      }

      if (schema is null)
      {
        throw new ArgumentNullException(nameof(schema));
      }

      if (!createIfMissing)
      {
        // Read side: the owned element is preferred when it carries the schema, which keeps
        // reads deterministic while an unowned copy still exists.
        DataStorage owned = PBEntityStoreLocator.FindOwned(doc, owner);

        // An owned element without the schema is not returned yet, so a populated unowned copy
        // wins over an empty owned one on reads.
        if (owned is not null && CarriesSchema(owned, schema))
        {
          return new PBEntityStore(doc, owner, schema, owned, isLegacyLocation: false);
        }

        // An unowned element still carrying the schema keeps the existing data readable.
        DataStorage legacy = PBEntityStoreLocator.FindCarrying(doc, schema).FirstOrDefault();

        if (legacy is not null)
        {
          return new PBEntityStore(doc, owner, schema, legacy, isLegacyLocation: true);
        }

        // An owned element that carries nothing is still returned so callers see the owner's
        // element rather than null.
        return owned is not null
          ? new PBEntityStore(doc, owner, schema, owned, isLegacyLocation: false)
          : null;
      }

      // Creation happens only when no owned element exists; an existing one is reused even if it
      // lacks the schema, and an unowned copy is never chosen here.
      DataStorage store = PBEntityStoreLocator.GetOrCreateOwned(doc, owner);
      return new PBEntityStore(doc, owner, schema, store, isLegacyLocation: false);
    }

    /// <summary>
    /// Boolean Try to check/create a store for the schema parameter for this owner.
    /// </summary>
    /// <param name="doc">Autodesk Revit document. Must not be null.</param>
    /// <param name="owner">Who the store is for. Must not be null.</param>
    /// <param name="schema">Autodesk Revit ExtensibleStorage schema. Must not be null.</param>
    /// <param name="createIfMissing">When true, creates the store if it does not exist.</param>
    /// <param name="store">The store, or null when unavailable or creation failed.</param>
    /// <param name="failureReason">The reason the store could not be produced, or null
    /// when the operation succeeded.</param>
    /// <returns>True when a store is available, otherwise false.</returns>
    public static bool TryOpen(
        Document doc,
        PBStorageOwner owner,
        Schema schema,
        bool createIfMissing,
        out PBEntityStore store,
        out string failureReason)
    {
      store = null;
      failureReason = null;

      try
      {
        store = Open(doc, owner, schema, createIfMissing);

        if (store is null)
        {
          // Null from Open with createIfMissing false means no owned element and no carrier at
          // all, so it is reported as absence, not as a failure.
          failureReason = $"No storage for schema \"{schema.SchemaName}\" exists in document \"{doc.Title}\".";
          return false;
        }

        return true;
      }
      catch (RevitStorageWriteException ex)
      {
        failureReason = ex.Message;
        return false;
      }
      catch (ApplicationException ex)
      {
        // Other Revit exceptions, such as a transaction error from RequireWritable, are not caught
        // here and still propagate.
        failureReason = $"Revit refused to open storage for schema \"{schema.SchemaName}\": {ex.Message}";
        return false;
      }
    }

    /// <summary>Exist logic is using extensible storage filter to see if the schema already exist in document</summary>
    /// <param name="doc">Autodesk Revit document. Must not be null.</param>
    /// <param name="schema">Autodesk Revit ExtensibleStorage schema.</param>
    /// <returns>True when some element in the document still carries an entity of this
    /// schema, whoever owns it.</returns>
    public static bool Exists(Document doc, Schema schema)
    {
      return PBEntityStoreLocator.FindCarrying(doc, schema).Count > 0;
    }

    /// <summary>
    /// Gets the field
    /// </summary>
    public bool TryGetField<FieldType>(string fieldName, out FieldType value)
    {
      value = default;

      try
      {
        var field = Schema.GetField(fieldName);

        if (field is null)
        {
          return false;
        }

        var entity = Element.GetEntity(Schema);

        // RecognizedField guards against an entity written under a schema revision that lacks this
        // field.
        if (!entity.IsValid() || !entity.RecognizedField(field))
        {
          return false;
        }

        value = ProcessFieldTypeRetrieval<FieldType>(fieldName, entity);

        return true;
      }
      catch (ApplicationException)
      {
        // Reset because ProcessFieldTypeRetrieval may fail partway; the out value must never carry
        // a half-read result.
        value = default;
        return false;
      }
      catch (InvalidCastException)
      {
        value = default;
        return false;
      }
      catch (IndexOutOfRangeException)
      {
        // Raised for a char field holding an empty string, where res[0] has no character.
        value = default;
        return false;
      }
    }

    /// <summary>
    /// Gets the field
    /// </summary>
    /// <exception cref="RevitSchemaFieldNotFoundException">The field is not present on the element.</exception>
    public FieldType GetField<FieldType>(string fieldName)
    {
      var field = Schema.GetField(fieldName);
      var entity = Element.GetEntity(Schema);

      if (field is null || !entity.IsValid() || !entity.RecognizedField(field))
      {
        throw new RevitSchemaFieldNotFoundException(
            $"Field \"{fieldName}\" was not found in schema \"{Schema.SchemaName}\" on element {Element.Id}.");
      }

      return ProcessFieldTypeRetrieval<FieldType>(fieldName, entity);
    }

    /// <summary>
    /// Update the value in the schema. Throws when the field does not exist or the store is
    /// a read-only view of an element the owner does not own. Use
    /// <see cref="TryUpdateField{FieldType}(string,FieldType,out string)"/> to receive the
    /// reason as a value instead.
    /// </summary>
    public void UpdateField<FieldType>(string fieldName, FieldType value)
    {
      // Checked before RequireWritable so a legacy view gets the ownership message even in a
      // writable document.
      if (IsLegacyLocation)
      {
        throw new RevitStorageWriteException(
          $"This store reads schema \"{Schema.SchemaName}\" from element {Element.Id}, " +
          $"which \"{Owner.AppKey}\" does not own. Writing to it would put data on an element " +
          $"belonging to someone else. Run {nameof(PBStorageMigration)}.{nameof(PBStorageMigration.Migrate)}, " +
          $"or open the store with createIfMissing: true, and write to the owned element instead.");
      }

      PBEntityStoreLocator.RequireWritable(Document);

      Field field = Schema.GetField(fieldName);

      if (field is null)
      {
        throw new RevitSchemaFieldNotFoundException(
            $"Field \"{fieldName}\" was not found in schema \"{Schema.SchemaName}\".");
      }

      Entity entity = Element.GetEntity(Schema);

      // The first write to an element starts a fresh entity; later writes change one field and
      // keep the others.
      if (!entity.IsValid())
      {
        entity = new Entity(Schema.GUID);
      }

      ProcessFieldTypeStorage(value, entity, field);

      // SetEntity replaces the whole entity for this schema, which is why the existing one is read
      // and changed rather than rebuilt.
      Element.SetEntity(entity);
    }

    /// <summary>
    /// Update the value in the schema without raising. A read-only view of an unowned element
    /// is a refused write, not an exception inside the caller's transaction.
    /// </summary>
    public bool TryUpdateField<FieldType>(string fieldName, FieldType value, out string failureReason)
    {
      failureReason = null;

      try
      {
        UpdateField(fieldName, value);
        return true;
      }
      catch (RevitStorageWriteException ex)
      {
        failureReason = ex.Message;
        return false;
      }
      catch (RevitSchemaFieldNotFoundException ex)
      {
        failureReason = ex.Message;
        return false;
      }
      catch (ApplicationException ex)
      {
        // RevitStorageTransactionException is not caught by name here, so whether it is turned
        // into a reason depends on its base type.
        failureReason = $"Revit refused to write field \"{fieldName}\" to element {Element.Id}: {ex.Message}";
        return false;
      }
    }

    private static bool CarriesSchema(DataStorage dataStorage, Schema schema)
    {
      try
      {
        return dataStorage.GetEntity(schema).IsValid();
      }
      catch (ApplicationException)
      {
        return false;
      }
    }

    private static void ProcessFieldTypeStorage<FieldType>(FieldType value, Entity entity, Field field)
    {
      if (typeof(FieldType) == typeof(char))
      {
        // Extensible storage has no char field type, so a char is stored as a one-character string
        // and read back with res[0].
        var res = value.ToString();
        entity.Set(field, res);
      }
      else if (typeof(FieldType) == typeof(char[]))
      {
        char[] chars = value as char[];
        var res = new string(chars);
        entity.Set(field, res);
      }
      else if (typeof(FieldType).IsEnum)
      {
        // Enums are stored by their int value; an enum whose value is outside the int range makes
        // Convert throw.
        int intValue = Convert.ToInt32(value);
        entity.Set(field, intValue);
      }
      else
      {
        entity.Set(field, value);
      }
    }

    private static FieldType ProcessFieldTypeRetrieval<FieldType>(string fieldName, Entity entity)
    {
      if (typeof(FieldType) == typeof(char))
      {
        var res = entity.Get<string>(fieldName);
        // An empty stored string has no res[0] and throws IndexOutOfRangeException, which
        // TryGetField turns into false.
        return (FieldType)(object)res[0];
      }
      else if (typeof(FieldType) == typeof(char[]))
      {
        var res = entity.Get<string>(fieldName);
        return (FieldType)(object)res.ToCharArray();
      }
      else if (typeof(FieldType).IsEnum)
      {
        var val = entity.Get<int>(fieldName);
        // Casting the boxed int to an enum type works only when the enum's underlying type is int;
        // others throw InvalidCastException.
        return (FieldType)(object)val;
      }
      else
      {
        return entity.Get<FieldType>(fieldName);
      }
    }
  }
}

using System.Collections.ObjectModel;
using Document = Autodesk.Revit.DB.Document;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public class RevitVenue : Venue
{
    private RevitVenue()
    {
    }

    public RevitVenue(int id, string description) : base(id, description)
    {
    }

    /// <summary>
    /// Initializes Venue data for this document and creates a default venue if there are no venues present within the document.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <returns>Returns true if the initialization was successful.</returns>
    public static bool Initialize(Document doc)
    {
        try
        {
            // The schema must be set up before the document is read, since the venue lookups below
            // depend on it.
            VenueSchema.Initialize();

            // Create a default venue and add it to the document, if no venues exist in the document.
            if (VenueSchema.GetVenuesFromDocument(doc).Count == 0)
            {
                VenueSchema.AddVenueToDocument(doc, CreateNewDefaultVenue());
            }
            return true;
        }
        catch (Exception e)
        {
            // Exceptions are written to the console and rethrown, so callers still see the
            // failure.
            Console.WriteLine(e);
            throw;
        }
    }

    public static Venue CreateNewDefaultVenue()
    {
        try
        {
            var revitVenue = new RevitVenue();
            // The name comes from the project settings' venue name and separator plus a number
            // derived from IncrementId.
            revitVenue.Description = revitVenue.CreateVenueName(ProjectSettings.Instance.VenueName, ProjectSettings.Instance.VenueNameSeparator);
            return revitVenue;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// The caller chooses the id; it is stored in the document unchanged.
    /// </summary>
    public static Venue CreateNewVenue(string name, int id, Document doc)
    {
        try
        {
            var revitVenue = new RevitVenue();
            revitVenue.Description = name;
            revitVenue.Id = id;
            VenueSchema.AddVenueToDocument(doc, revitVenue);
            return revitVenue;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Returns the venues of the document, or a placeholder venue if the document has none.
    /// </summary>
    public static ObservableCollection<Venue> Populate(Document doc)
    {
        try
        {
            var venues = GetVenuesFromDocument(doc);
            if (venues.Count == 0)
            {
                // The placeholder has id 0 and exists only in the returned list; it is not written
                // to the document.
                venues.Add(CreateInvalidVenue());
            }
            return venues;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    public static ObservableCollection<Venue> GetVenuesFromDocument(Document doc)
    {
        try
        {
            ObservableCollection<Venue> value = new ObservableCollection<Venue>();
            // An unregistered schema or empty document yields a new empty collection rather than
            // the schema's result.
            if (VenueSchema.IsRegistered() && VenueSchema.GetVenuesFromDocument(doc).Count > 0)
            {
                return VenueSchema.GetVenuesFromDocument(doc);
            }
            return value;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    public static bool RemoveVenueFromDocument(Venue venue, Document doc)
    {
        try
        {
            // Returns false without touching the document when the schema is unregistered or holds
            // no venues.
            if (VenueSchema.IsRegistered() && VenueSchema.GetVenuesFromDocument(doc).Count > 0)
            {
                return VenueSchema.RemoveVenueFromDocument(venue, doc);
            }
            return false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    public static bool ModifyVenueInDocument(Venue venue, string description, Document doc)
    {
        try
        {
            // Same guard as removal: nothing is changed and false is returned when there are no
            // stored venues.
            if (VenueSchema.IsRegistered() && VenueSchema.GetVenuesFromDocument(doc).Count > 0)
            {
                return VenueSchema.ModifyVenueInDocument(venue, description, doc);
            }
            return false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Gets a venue within a document that has the given id.
    /// </summary>
    /// <param name="doc">The document to search within.</param>
    /// <param name="id">The id to find a venue with.</param>
    /// <returns>Returns the venue with the passed id in the document. Returns null if no venue has the id.</returns>
    public static Venue? GetVenueFromVenueId(Document doc, int id)
    {
        return VenueSchema.GetVenueFromDocument(doc, id);
    }

    /// <summary>
    /// Does the passed venue have any references in the passed document?
    /// </summary>
    public static bool IsUsed(Document doc, Venue venue)
    {
        try
        {
            // A document with one venue or none reports the venue as used, so the last venue is
            // always treated as in use and never looks free to remove.
            if (VenueSchema.GetVenuesFromDocument(doc).Count <= 1)
            {
                return true;
            }

            var planAreas = RevitPlanArea.GetPlanAreasFromDocument(doc);
            // Plan areas, seat family types and focus points are checked in turn; the first match
            // by venue id returns true.
            if (planAreas.Count > 0 && planAreas.Any(x => x.Venue.Id == venue.Id))
            {
                return true;
            }

            var seatFamilyTypes = SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc);
            if (seatFamilyTypes.Count > 0 && seatFamilyTypes.Any(x => x.Venue?.Id == venue.Id))
            {
                return true;
            }

            var focusPoints = FocusPoint.GetFocusPointsFromDocument(doc);
            if (focusPoints.Any(x => x.Venue?.Id == venue.Id))
            {
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    private string CreateVenueName(string name, char separator)
    {
        // The suffix is IncrementId minus 1000, e.g. an IncrementId of 1003 with name "Venue" and
        // separator '-' gives "Venue-3".
        return $"{name}{separator}{IncrementId - StartId}";
    }

    private static Venue CreateInvalidVenue()
    {
        var description = "[Project Not Initialized]";
        return new Venue(0, description);
    }
}

/*
 * Revit side of plan areas, storing and reading them through the plan-area dictionary schema kept
 * in the document. Most static methods first check that the schema is registered and that the
 * document holds plan areas, then forward create, modify, remove or list calls and turn a failed
 * save into false or null. InitializeDefault seeds one default plan area linked to the first venue
 * when none exists. IsUsed looks for seats that reference a plan area by Id.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ELDALIA.PerformanceSeating.Seating.Revit;

public class RevitPlanArea : PlanArea
{
    #region Constructors
    /// <summary>
    /// Used by CreateNewPlanArea, which sets Venue and Description after construction.
    /// </summary>
    private RevitPlanArea()
        : base () { }
    
    public RevitPlanArea(int id, string description, Venue venue)
        : base(id, description, venue) { }
    #endregion

    #region Methods
    /// <summary>
    /// This method will check the defaults and, if necessary, initialize a "Default" PlanArea and link it with the
    /// first available venue (<see cref="VenueSchema"/>) in the project.
    /// </summary>
    /// <exception cref="Exception"></exception>
    public static bool InitializeDefault(Document doc)
    {
        try
        {
            // Without a registered schema nothing can be stored, so no default is created.
            if (!PlanAreaDictionarySchema.IsRegistered())
                return false;
            // An existing plan area means the defaults are already in place, so repeated calls add
            // nothing.
            if (PlanAreaDictionarySchema.GetPlanAreasFromDocument(doc).Count != 0)
                return true;

            var venues = RevitVenue.GetVenuesFromDocument(doc);
            // With no venue there is nothing to link the default plan area to.
            if (venues.Count == 0)
                return false;

            // A failed save returns no plan area, so it reports false.
            var planArea = CreateNewPlanArea(venues.First(), doc); 
            
            return planArea != null;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }
    public static PlanArea CreateNewPlanArea(Venue venue, Document doc)
    {
        var planArea = new RevitPlanArea();
        planArea.Venue = venue;
        // The description is built from the project settings name and separator rather than passed
        // in.
        planArea.Description = CreatePlanAreaName(
            ProjectSettings.Instance.PlanAreaName, 
            ProjectSettings.Instance.PlanAreaNameSeparator);

        // Null signals the schema could not store the plan area; the created object is then
        // discarded.
        if (!PlanAreaDictionarySchema.AddPlanAreaToDocument(doc, planArea))
            return null;

        return planArea;
    }
    public static PlanArea CreateNewPlanArea(string description, int id, Venue venue, Document doc)
    {
        // The caller supplies the Id; same null-on-failure rule as the other overload.
        var planArea = new RevitPlanArea(id, description, venue);

        if (!PlanAreaDictionarySchema.AddPlanAreaToDocument(doc, planArea))
            return null;

        return planArea;
    }

    public static bool RemovePlanAreaFromDocument(PlanArea planArea, Document doc)
    {
        // False when the schema is unregistered, the document holds no plan areas, or the schema
        // removal fails; true only after a successful removal.
        if (!PlanAreaDictionarySchema.IsRegistered()) 
            return false;
        if (PlanAreaDictionarySchema.GetPlanAreasFromDocument(doc).Count == 0) 
            return false;

        if (!PlanAreaDictionarySchema.RemovePlanAreaFromDocument(planArea, doc))
            return false;

        return true;
    }
    public static bool ModifyPlanAreaInDocument(PlanArea planArea, string description, Document doc)
    {
        // Same guards as removal; the description change itself is done by the schema.
        if (!PlanAreaDictionarySchema.IsRegistered()) 
            return false;
        if (PlanAreaDictionarySchema.GetPlanAreasFromDocument(doc).Count == 0) 
            return false;

        if (!PlanAreaDictionarySchema.ModifyPlanAreaInDocument(planArea, description, doc))
            return false;

        return true;
    }
    public static ObservableCollection<PlanArea> GetPlanAreasFromDocument(Document doc)
    {
        var areas = new ObservableCollection<PlanArea>();
        // When registered, the schema's collection is returned directly; otherwise the empty
        // collection built above.
        if (PlanAreaDictionarySchema.IsRegistered()) 
            return PlanAreaDictionarySchema.GetPlanAreasFromDocument(doc);
        return areas;
    }
    public static PlanArea GetPlanAreaFromPlanAreaId(Document doc, int id)
    {
        // Unlike the other methods, no registration check is made before reading the schema.
        return PlanAreaDictionarySchema.GetPlanAreaFromDocument(doc, id);
    }
    /// <summary>
    /// Compares by Id, so a different PlanArea object with the same Id counts as used; a seat with
    /// a null PlanArea is in no section.
    /// </summary>
    public static bool IsUsed(Document doc, PlanArea planArea)
    {
        // Collects every seat from the document on each call.
        var seatFamilyElements = SeatFamilyElement.GetSeatFamilyElementsFromDocument(doc);
        if (seatFamilyElements.Any(x => x.PlanArea?.Id == planArea.Id)) return true;

        return false;
    }
    public static bool IsUsed(Document doc, PlanArea planArea, IList<SeatFamilyElement> seats)
    {
        // Checks against the caller's seat list instead of collecting seats from the document.
        if (seats.Any(x => x.PlanArea?.Id == planArea.Id)) return true;

        return false;
    }
    private ObservableCollection<PlanArea> GetPlanAreasFromRowReferences(Document doc)
    {
        // Row references with Ids 1, 1 and 2 yield two plan areas; rows without a plan area are
        // skipped.
        var paCollection = RowReference.GetRowReferences(doc)
            .Select(o => o.PlanArea)
            .Where(k => k != null)
            .GroupBy(p => p.Id)
            .Select(r => r.First())
            .ToList();

        // Returns null rather than an empty collection when no row references a plan area.
        return paCollection.Count == 0
            ? null
            : new ObservableCollection<PlanArea>(paCollection);
    }
    #endregion
}

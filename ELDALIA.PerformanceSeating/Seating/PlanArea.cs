/*
 * Gives a plan area a numeric Id and a description. A static counter issues ids from 1001 up
 * through the protected constructor, and the public constructor pushes that counter forward so
 * loaded ids are not issued again. Id 0 marks the placeholder areas.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
    public class PlanArea
    {
        protected static int IncrementId = StartId;
        protected const int StartId = 1000;
        public int Id { get; private set; }
        public string Description { get; set; }
        public Venue Venue { get; set; }

        protected PlanArea()
        {
            // The counter is incremented before it is read, so with no larger id loaded first, the
            // first generated Id is 1001.
            IncrementId++;
            Id = IncrementId;
        }
        public PlanArea(int id, string description, Venue venue)
        {
            Id = id;
            Description = description;
            Venue = venue;
            // Raising the counter to a larger supplied id means the next generated id is that id
            // plus one.
            if (id > IncrementId) { IncrementId = id; }
        }
        private PlanArea(int id, string description)
        {
            Id = id;
            Description = description;
        }

        public static PlanArea CreateInvalidPlanArea()
        {
            return new PlanArea(0, "[Project Not Initialized]");
        }
        
        public static PlanArea CreateTemporaryPlanArea()
        {
            return new PlanArea(0, "[Create New Section]");
        }

        public bool IsValidPlanArea()
        {
            return Id > 0;
        }

        protected static string CreatePlanAreaName(string name, char separator)
        {
            // The suffix counts ids generated since StartId. For example, a counter of 1003 with
            // '-' gives "Name-3".
            return name + separator + (IncrementId - StartId).ToString();
        }
    }
}

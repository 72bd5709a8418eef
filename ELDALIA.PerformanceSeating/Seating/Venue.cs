namespace ELDALIA.PerformanceSeating.Seating
{
    public class Venue
    {
        /// <summary>
        /// The static counter is shared by every venue, as in PlanArea: each new auto-numbered
        /// venue takes the next number after 1000.
        /// </summary>
        protected static int IncrementId = StartId;
        protected const int StartId = 1000;
        public int Id { get; protected set; }
        public string Description { get; set; }

        protected Venue()
        {
            IncrementId++;
            Id = IncrementId;
        }
        public Venue(int id, string description)
        {
            Id = id;
            Description = description;
            // An explicit id moves the shared counter so later auto ids continue after it.
            if (id != 0) { IncrementId = id; }
        }

        public bool IsValidVenue()
        {
            return Id > 0;
        }
    }
}

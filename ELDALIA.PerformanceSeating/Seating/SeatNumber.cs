/*
 * Numbers seats from a static counter that starts at 1. The protected constructor takes the
 * current counter value as Id and its text as Description. The public constructor leaves the
 * counter alone, and the resets restore 1 or set a chosen next number.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
	public class SeatNumber
	{
		protected static int IncrementId = StartId;
		protected const int StartId = 1;
		public int Id { get; private set; }
		public string Description { set; get; }

		protected SeatNumber(SeatNumberSequence sequence)
		{
            Id = IncrementId;
            // Any sequence other than Sequential skips every other number, for example 1, 3, 5.
            if (sequence == SeatNumberSequence.Sequential) { IncrementId++; }
			else { IncrementId += 2; }
            Description = Id.ToString();
		}

		public SeatNumber(int id, string description)
		{
			Id = id;
			Description = description;
		}

        public static void ResetSeatNumbering()
        {
            IncrementId = StartId;
        }

        public static void ResetSeatNumbering(int number)
        {
            IncrementId = number;
        }
    }
}

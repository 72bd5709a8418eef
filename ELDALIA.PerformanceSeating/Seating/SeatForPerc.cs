/*
 * Pairs a seat with its share of the half row for percentage layouts. The one-argument form takes
 * the seat's own Perc.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
    internal class SeatForPerc
    {
        internal Seat SfpSeat { get; set; }
        internal double Perc { get; set; }

        internal SeatForPerc(Seat seat, double perc)
        {
            SfpSeat = seat;
            Perc = perc;
        }

        internal SeatForPerc(Seat seat)
        {
            SfpSeat = seat;
            Perc = seat.Perc;
        }
    }
}

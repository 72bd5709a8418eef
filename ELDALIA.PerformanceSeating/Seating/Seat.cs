/*
 * Base type for a seat, carrying width, orientation, standard details, up to three seat numbers, a
 * group count and a share used by percentage layouts. Only subclasses can set the measured values,
 * and each subclass must supply Clone.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
    public abstract class Seat
    {
        private double _addedWidth;
        private double _width;

        public abstract Seat Clone();

        public virtual double AddedWidth { get { return _addedWidth; } protected set { _addedWidth = value; } }
        /// <summary>
        /// The reported width is the base width plus AddedWidth, and it is the value that row
        /// layouts measure.
        /// </summary>
        public virtual double Width { get { return _width + _addedWidth; } protected set { _width = value; } }
        public virtual double Orientation { get; protected set; }
        public virtual double StandardWidth { get; protected set; }
        public virtual double EndStandardWidth { get; protected set; }
        public virtual bool HasEndStandard { get; protected set; }  // most common standard
        public virtual bool IsSharedStandard { get; protected set; }
        public virtual SeatNumber SeatNumber { get; set; }
        public virtual SeatNumber SeatNumber2 { get; set; }
        public virtual SeatNumber SeatNumber3 { get; set; }
        public virtual int SeatGroupCount { get; set; }
        public double Perc { get; protected set; }

        protected Seat() { }
        protected Seat(Seat seat)
        { }
    }
}

/*
 * Lays out the seats of one row along a Revit row reference curve, places them, and numbers them.
 * Reading Seats orders the seat group, or takes the pre-built seats, and then rebuilds each seat's
 * plan and section geometry. Plan geometry is chained: the first seat starts from an offset start
 * point at the house-left end, and each later seat starts from the previous seat's leading point.
 * PlaceSeats and NumberSeats both read Seats, so they work on freshly computed geometry. Numbering
 * uses the row's own scheme if one was set, and otherwise the project default, walking from
 * whichever row end the scheme's orientation names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PerformanceSeating.Seating;
using PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    public class RevitRow : Row
    {
        #region Fields

        /// <summary>
        /// Document that owns the row reference curve, captured by both constructors.
        /// </summary>
        Autodesk.Revit.DB.Document _doc;
        /// <summary>
        /// Per-row numbering scheme override; while null, the project's current scheme is used
        /// instead.
        /// </summary>
        SeatNumberScheme _seatNumberScheme;

        #endregion

        #region Properties

        public RowReference RowReference { get; private set; }

        public RowSectionGeometry SectionGeometry { get; private set; }

        public XYZ FocalPoint { get; private set; }

        
        /// <summary>
        /// Rebuilt on every read; its leading point is where the first seat's plan geometry begins.
        /// </summary>
        private SeatPlanGeometry StartPointGeometry
        {
            get
            {
                return SetStartPointGeometry();
            }
        }

        /// <summary>
        /// Hides the base list, and every read recomputes the plan and section geometry of all
        /// seats, so callers that read it twice run the layout twice.
        /// </summary>
        public new IList<RevitSeat> Seats
        {
            get
            {
                if (!this.IsPreBuiltSeatMode)
                {
                    return SetSeatGeometry(this.SeatGroup.OrderBy(CurrentSortOrder));
                }
                else
                {
                    return SetSeatGeometry(base.Seats);
                }
            }
        }

        public SeatNumberScheme SeatNumberScheme
        {
            get
            {
                return GetSeatNumberScheme();
            }
        }

        public SeatNumberSchemeData SeatNumberSchemeData
        {
            get
            {
                return GetSeatNumberSchemeData();
            }
        }

        public bool UseEndStandard { get; private set; }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// UseEndStandard comes from the first seat size, which must be a RevitSeat; a null
        /// seatSizes leaves it false.
        /// </summary>
        public RevitRow(RowReference referenceElement, RowParity rowParity, IList<Seat> seatSizes) :
            base(referenceElement.Curve.GeometryCurve.Length, rowParity, seatSizes)
        {
            this.RowReference = referenceElement;
            this.Length = this.RowReference.Curve.GeometryCurve.Length;
            this.SeatSizes = seatSizes;
            this.Parity = rowParity;
            this.FocalPoint = referenceElement.FocusPoint.Location;
            this.SectionGeometry = new RowSectionGeometry(this.RowReference);
            if (seatSizes != null)
            {
                this.UseEndStandard = ((RevitSeat)seatSizes[0]).HasEndStandard;
            }
            this._doc = referenceElement.Curve.Document;
        }

        /// <summary>
        /// Used for seats that already exist; an empty list leaves UseEndStandard false.
        /// </summary>
        public RevitRow(RowReference referenceElement, IList<RevitSeat> preBuiltSeats)
            : base(referenceElement.Curve.GeometryCurve.Length, preBuiltSeats.Cast<Seat>().ToList())
        {
            this.RowReference = referenceElement;
            this.FocalPoint = referenceElement.FocusPoint.Location;
            this.SectionGeometry = new RowSectionGeometry(this.RowReference);
            if (preBuiltSeats.Count > 0)
            {
                this.UseEndStandard = preBuiltSeats[0].HasEndStandard;
            }
            this._doc = referenceElement.Curve.Document;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Plan geometry must be set before section geometry, and the list keeps its given order
        /// because each seat is positioned from the one before it.
        /// </summary>
        private IList<RevitSeat> SetSeatGeometry(IList<Seat> seats)
        {
            var rvtSeats = seats.Cast<RevitSeat>().ToList();
            IList<RevitSeat> seatsWithGeometry = SetSeatPlanGeometry(rvtSeats);
            seatsWithGeometry = SetSeatSectionGeometry(seatsWithGeometry);
            return seatsWithGeometry;
        }

        /// <summary>
        /// A null or empty list is returned untouched.
        /// </summary>
        private IList<RevitSeat> SetSeatPlanGeometry(IList<RevitSeat> rvtSeats)
        {
            if (rvtSeats != null && rvtSeats.Count > 0)
            {
                rvtSeats[0].SetSeatPlanGeometry(new SeatPlanGeometry(rvtSeats[0].Width, this.StartPointGeometry.LeadingPoint, this.RowReference, this.FocalPoint, rvtSeats[0].Orientation));
                if (rvtSeats.Count() > 1)
                {
                    for (int i = 1; i < rvtSeats.Count(); i++)
                    {
                        // Seat i starts at seat i-1's leading point, so seats advance one width at
                        // a time along the row.
                        rvtSeats[i].SetSeatPlanGeometry(new SeatPlanGeometry(rvtSeats[i].Width, rvtSeats[i-1].SeatGeometry.LeadingPoint, this.RowReference, this.FocalPoint, rvtSeats[i].Orientation));
                    }
                    
                    // A shared standard sits between two seats, so its rotation is derived from
                    // both neighbours' rotations: the first seat gets only a leading one, the last
                    // only a trailing one.
                    if (rvtSeats[0].IsSharedStandard)
                    {
                        rvtSeats[0].SeatGeometry.SetLeadingStdRotation(rvtSeats[0].SeatGeometry.Rotation, rvtSeats[1].SeatGeometry.Rotation);
                    }
                    for (int i = 1; i < rvtSeats.Count(); i++)
                    {
                        if (rvtSeats[i].IsSharedStandard)
                        {
                            rvtSeats[i].SeatGeometry.SetTrailingStdRotation(rvtSeats[i - 1].SeatGeometry.Rotation, rvtSeats[i].SeatGeometry.Rotation);
                            if (i < rvtSeats.Count() - 1)
                            {
                                rvtSeats[i].SeatGeometry.SetLeadingStdRotation(rvtSeats[i].SeatGeometry.Rotation, rvtSeats[i + 1].SeatGeometry.Rotation);
                            }
                        }
                    }
                }
                
                // With end standards, the first seat gets SetEndStandard(false) and the last gets
                // SetEndStandard(true); with one seat, both calls land on the same seat in that
                // order.
                if (this.UseEndStandard)
                {
                    rvtSeats[0].SetEndStandard(false);
                    rvtSeats[rvtSeats.Count() - 1].SetEndStandard(true);
                }
                else
                {
                    rvtSeats[0].SetBothStandards();
                    rvtSeats[rvtSeats.Count() - 1].SetBothStandards();
                }
            }

            return rvtSeats;
        }

        /// <summary>
        /// Every seat gets the same row section geometry object.
        /// </summary>
        private IList<RevitSeat> SetSeatSectionGeometry(IList<RevitSeat> rvtSeats)
        {
            foreach (var rvtSeat in rvtSeats)
            {
                rvtSeat.SetRowSectionGeometry(this.SectionGeometry);
            }
            return rvtSeats;
        }

        private SeatPlanGeometry SetStartPointGeometry()
        {
            // Uses the offset length in the width slot and a rotation of 0, anchored at the
            // house-left end point.
            return new SeatPlanGeometry(GetStartPointOffset(), this.RowReference.HLEndPoint, RowReference, FocalPoint, 0);
        }

        /// <summary>
        /// Distance from the house-left end to the first seat edge. With RemRowLength 600 and
        /// StandardAddLength 50, center alignment gives 300 + 25 = 325; a reference point at the
        /// house-left end gives 25; otherwise 600 + 25 = 625, which pushes the leftover length to
        /// the house-left side.
        /// </summary>
        private double GetStartPointOffset()
        {
            double startPointOffsetLength = 0;
            if (this.RowReference.Alignment == RowAlignment.Center)
                startPointOffsetLength = this.RemRowLength / 2 + this.StandardAddLength / 2;
            else if (this.RowReference.ReferencePoint.IsAlmostEqualTo(this.RowReference.HLEndPoint))
                startPointOffsetLength = this.StandardAddLength / 2;
            else
                startPointOffsetLength = this.RemRowLength + this.StandardAddLength / 2;
            return startPointOffsetLength;
        }

        /// <summary>
        /// Returns π when the focal point lies counterclockwise, seen about Z, from the row
        /// direction at the curve's approximate middle, and 0 otherwise. AngleOnPlaneTo gives 0 to
        /// 2π, so angles below π mean the left side.
        /// </summary>
        private double GetOrientation()
        {
            double orientRadians = 0;
            XYZ midPoint;
            XYZ rowDir;
            midPoint = PlanCommands.GetApproximateMidPoint(this.RowReference.Curve.GeometryCurve, out rowDir);
            // rowDir is a point returned with the midpoint, so subtracting gives a direction, and
            // their average is the base for the vector to the focus.
            XYZ rowVector = rowDir - midPoint;
            XYZ rowToFocusDir = this.FocalPoint - ((midPoint + rowDir) / 2);
            if (rowVector.AngleOnPlaneTo(rowToFocusDir, XYZ.BasisZ) < Math.PI)
            {
                orientRadians = Math.PI;
            }
            return orientRadians;
        }

        /// <summary>
        /// The project default is read on every call, not stored, so later changes to it still
        /// apply to rows without an override.
        /// </summary>
        private SeatNumberScheme GetSeatNumberScheme()
        {
            if (_seatNumberScheme == null)
            {
                return ProjectSettings.Instance.CurrentSeatNumberScheme;
            }
            else
            {
                return _seatNumberScheme;
            }
        }

        /// <summary>
        /// Returns null when the row has no reference or no scheme is available.
        /// </summary>
        private SeatNumberSchemeData GetSeatNumberSchemeData()
        {
            if(this.RowReference != null && this.SeatNumberScheme != null)
            {
                return RevitSeatNumber.GetSchemeData(this, this.SeatNumberScheme);
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// Default calculation mode and sort order come from the user's settings.
        /// </summary>
        protected override void SetDefaults()
        {
            SetDefaultCalc(UserSettings.Instance.DefaultPlanCalc);
            SetDefaultSort(UserSettings.Instance.DefaultSortOrder);
        }

        /// <summary>
        /// An empty row reports false. The non-short-circuit &amp;= still places every seat after
        /// one fails, and the result is true only if all succeed.
        /// </summary>
        public override bool PlaceSeats()
        {
            bool isSuccessful = false;
            if (this.Seats.Count()>0)
            {
                isSuccessful = true;
                foreach (var seat in this.Seats)
                {
                    isSuccessful &= seat.PlaceSeat();
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// A null scheme is ignored, so this method cannot return a row to the project default.
        /// </summary>
        public void SetSeatNumberScheme(SeatNumberScheme scheme)
        {
            if (scheme != null)
            {
                _seatNumberScheme = scheme;
            }
        }

        public void NumberSeats()
        {
            NumberSeats(this.SeatNumberSchemeData.StartNumber);
        }

        /// <summary>
        /// Rows with no seats are left unnumbered, and the counter is not reset.
        /// </summary>
        public void NumberSeats(int startNumber)
        {
            if (Seats.Count < 1)
            {
                return;
            }

            // The reset must come before any RevitSeatNumber is created, because numbers are drawn
            // in creation order from the scheme sequence.
            SeatNumber.ResetSeatNumbering(startNumber);

            XYZ start;
            if (this.SeatNumberSchemeData.Orientation == RowOrientation.HouseLeft)
                start = this.RowReference.HLEndPoint;
            else
                start = this.RowReference.HREndPoint;
            XYZ first = Seats.First().SeatGeometry.InsertionPoint;
            XYZ last = Seats.Last().SeatGeometry.InsertionPoint;
            // Passed to the ganged numbering so that the slots within one seat also follow the
            // walking direction.
            bool isReversed = false;
            List<RevitSeat> numberingOrder = Seats.ToList();
            // if the distance of the first insertion point is greater than the distance
            // of the last insertion point from the starting point of the row, reverse the
            // Enumerable used for numbering so that the last group of seats will be numbered
            // first.
            if (first.DistanceTo(start) > last.DistanceTo(start))
            {
                numberingOrder.Reverse();
                isReversed = true;
            }

            foreach (RevitSeat seat in numberingOrder)
            {
                // A SeatGroupCount above zero marks a ganged seat that carries up to three
                // numbers.
                if (seat.SeatGroupCount > 0)
                {
                    NumberGangedSeats(seat, isReversed);
                }
                else
                {
                    seat.SeatNumber = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                }
            }
        }

        /// <summary>
        /// Numbers are created in walking order. Forward order is SeatNumber, SeatNumber2,
        /// SeatNumber3, and reversed order creates the highest used slot first, so a three-seat
        /// gang walked in reverse fills SeatNumber3, SeatNumber2, SeatNumber. Counts above three
        /// still get only three numbers.
        /// </summary>
        private void NumberGangedSeats(RevitSeat seat, bool isReversed)
        {
            if (seat == null || seat.SeatGroupCount == 0)
            {
                return;
            }
            if (isReversed)
            {
                if (seat.SeatGroupCount > 2)
                {
                    seat.SeatNumber3 = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                    seat.SeatNumber2 = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                    seat.SeatNumber = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                }
                else if (seat.SeatGroupCount > 1)
                {
                    seat.SeatNumber2 = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                    seat.SeatNumber = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                }
                else
                {
                    seat.SeatNumber = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                }
            }
            else
            {
                seat.SeatNumber = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                if (seat.SeatGroupCount > 1)
                {
                    seat.SeatNumber2 = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                }
                if (seat.SeatGroupCount > 2)
                {
                    seat.SeatNumber3 = new RevitSeatNumber(this.SeatNumberSchemeData.Sequence);
                }
            }
        }
        #endregion
    }
}

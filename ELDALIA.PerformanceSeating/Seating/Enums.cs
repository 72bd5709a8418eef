namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// Distance calculation options for evenly distributing seats
    /// </summary>
    public enum PlanCalc
    {
        /// <summary>
        /// Stored by name in the settings file; renaming a member makes old files fail to parse.
        /// </summary>
        Default,
        MinRemainingLength,
        MaximumSeats,
        MaximumSeatSize,
        EvenDistribution,
        CustomPercentDistribution
    }
    
    /// <summary>
    /// Row identifier naming schemes
    /// </summary>
    public enum RowIdentifierSchemeType
    {
        TraditionalLetters,
        SequentialLetters,
        Numbers
    }
    
    /// <summary>
    /// Seat numbering schemes across entire plan
    /// </summary>
    public enum SeatNumberSchemeType
    {
        NumericalEvenOdd,
        NumericalSequential,
        NumericalSequentialGroups,
        Manual,
        /// <summary>
        /// Continues the numbers of the seats already in the row.
        /// </summary>
        UseExisting
    }
    
    /// <summary>
    /// Seat number sequence type (odd, even, sequential)
    /// </summary>
    public enum SeatNumberSequence
    {
        /// <summary>
        /// Sequential is the first member, so SeatSequenceManual and SeatSequenceOddEvenCenter
        /// default to Sequential.
        /// </summary>
        Sequential,
        Even,
        Odd
    }
    
    /// <summary>
    /// Left vs right standard side orientation
    /// </summary>
    public enum StandardSide
    {
        Left,
        Right
    }
    
    /// <summary>
    /// Metric or imperial unit system
    /// </summary>
    public enum UnitSystem
    {
        Metric,
        Imperial
    }
    
    /// <summary>
    /// Levels for seat elevation calculations
    /// </summary>
    public enum RowElevation
    {
        Workplane,
        Floor,
        Calculated,
        None
    }
    
    /// <summary>
    /// Direction for finding floor plane elevation
    /// </summary>
    public enum FloorPlaneDirection
    {
        Closest,
        Above,
        Below
    }
    
    /// <summary>
    /// Row alignment at standard (center vs end alignment)
    /// </summary>
    public enum RowAlignment
    {
        Center,
        End
    }
    
    /// <summary>
    /// Seat orientation standard as center or climb house left/right
    /// </summary>
    public enum RowOrientation
    {
        /// <summary>
        /// Center is the first member, so any RowOrientation property without an initialiser
        /// defaults to Center.
        /// </summary>
        Center,
        HouseLeft,
        HouseRight,
        /// <summary>
        /// The direction of a row reference line in plan.
        /// </summary>
        Vertical,
        Horizontal,
        Oblique
    }
    
    /// <summary>
    /// Seat parity standard for plan calculations
    /// </summary>
    public enum RowParity
    {
        Even,
        Odd,
        /// <summary>
        /// An explicit -1 places BestFit outside the 0-based values of Even and Odd, so it cannot
        /// be mistaken for either parity.
        /// </summary>
        BestFit = -1
    }
    
    /// <summary>
    /// Sort order for processing rows
    /// </summary>
    public enum SortOrder
    {
        Default,
        Mixed,
        LargeCenter,
        SmallToLarge,
        LargeToSmall
    }
    
    /// <summary>
    /// Row error classification types
    /// </summary>
    public enum RowErrorType
    {
        General,
        Elevation
    }

    /// <summary>
    /// Flags enum for element categories when finding the floor plane for elevation calcs
    /// </summary>
    [System.Flags]
    public enum ElevationCategory
    {
        /// <summary>
        /// Values are powers of two so categories can be combined with bitwise OR. Leaving out 0
        /// means there is no named "none" value.
        /// </summary>
        Floors = 1,
        GenericModels = 2,
        SpecialtyEquipment = 4
    }
}

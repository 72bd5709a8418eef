/*
 * Builds a small sample seating diagram from the row identifier and seat numbering schemes
 * currently selected in RowNumberSubControlViewModel and SeatNumberSubControlViewModel. The
 * diagram has either six standard or eighteen alternate row labels, plus two rows of seat numbers
 * split into house-left, center and house-right blocks. One shared instance fills string arrays in
 * place, and the view reads single cells through the RowNLabel, AltRowNLabel and RowNSeatM
 * getters. The constructor fills the arrays once; after that, UpdateLayoutData must be called to
 * recompute them and raise change notifications for every getter, because writing an array element
 * raises none. CloseSettings drops the instance so the next Instance access rebuilds it from the
 * current schemes.
 */
#nullable disable
using System.Collections.ObjectModel;
using ELDALIA.MVVMToolkit.BaseClass;

using ELDALIA.PerformanceSeating.Seating;

namespace ELDALIA.PerformanceSeating.Revit.core;

public class LabelSchemeLayoutSubControlViewModel : BaseViewModel
{
    #region Properties

    #region Singleton

    /// <summary>
    /// Shared instance, created on the first read of Instance and discarded by CloseSettings.
    /// </summary>
    private static LabelSchemeLayoutSubControlViewModel _instance;

    public static LabelSchemeLayoutSubControlViewModel Instance
    {
        get
        {
            if (_instance == null) {
                _instance = new LabelSchemeLayoutSubControlViewModel();
            }
            return _instance;
        }
    }

    #endregion Singleton

    #region RowLabels

    /// <summary>
    /// Six slots for the standard layout, filled by GetRowStandard with the first four scheme rows
    /// followed by the last two, or "ERROR" where the scheme has too few rows. Row1Label to
    /// Row6Label read indexes 0 to 5 directly, so the array must keep at least six entries.
    /// </summary>
    public string[] Rows { get; set; }

    public string Row1Label
    {
        get { return Rows[0]; }
    }

    public string Row2Label
    {
        get { return Rows[1]; }
    }

    public string Row3Label
    {
        get { return Rows[2]; }
    }

    public string Row4Label
    {
        get { return Rows[3]; }
    }

    public string Row5Label
    {
        get { return Rows[4]; }
    }

    public string Row6Label
    {
        get { return Rows[5]; }
    }

    /// <summary>
    /// Eighteen slots for the alternate layout, filled by GetRowAlternate; AltRow1Label to
    /// AltRow18Label read indexes 0 to 17 directly.
    /// </summary>
    public string[] AltRows { get; set; }

    public string AltRow1Label
    {
        get { return AltRows[0]; }
    }

    public string AltRow2Label
    {
        get { return AltRows[1]; }
    }

    public string AltRow3Label
    {
        get { return AltRows[2]; }
    }

    public string AltRow4Label
    {
        get { return AltRows[3]; }
    }

    public string AltRow5Label
    {
        get { return AltRows[4]; }
    }

    public string AltRow6Label
    {
        get { return AltRows[5]; }
    }

    public string AltRow7Label
    {
        get { return AltRows[6]; }
    }

    public string AltRow8Label
    {
        get { return AltRows[7]; }
    }

    public string AltRow9Label
    {
        get { return AltRows[8]; }
    }

    public string AltRow10Label
    {
        get { return AltRows[9]; }
    }

    public string AltRow11Label
    {
        get { return AltRows[10]; }
    }

    public string AltRow12Label
    {
        get { return AltRows[11]; }
    }

    public string AltRow13Label
    {
        get { return AltRows[12]; }
    }

    public string AltRow14Label
    {
        get { return AltRows[13]; }
    }

    public string AltRow15Label
    {
        get { return AltRows[14]; }
    }

    public string AltRow16Label
    {
        get { return AltRows[15]; }
    }

    public string AltRow17Label
    {
        get { return AltRows[16]; }
    }

    public string AltRow18Label
    {
        get { return AltRows[17]; }
    }

    private bool _rowLabelVisible;

    /// <summary>
    /// True for the standard layout and false for the alternate one. The setter also notifies
    /// AltRowLabelVisible, because that property is derived from this one and has no setter of its
    /// own.
    /// </summary>
    public bool RowLabelVisible
    {
        get { return _rowLabelVisible; }
        set
        {
            _rowLabelVisible = value;
            OnPropertyChanged("RowLabelVisible");
            OnPropertyChanged("AltRowLabelVisible");
        }
    }

    public bool AltRowLabelVisible
    {
        get { return !RowLabelVisible; }
    }

    #endregion RowLabels

    #region SeatNumbers

    /// <summary>
    /// Row 1 shows all 3 + 5 + 3 = 11 entries of its house-left, center and house-right arrays as
    /// Row1Seat1 to Row1Seat11.
    /// </summary>
    public string[] HlSeatsRow1 { get; set; }

    public string[] CenterSeatsRow1 { get; set; }

    public string[] HrSeatsRow1 { get; set; }

    public string Row1Seat1
    {
        get { return HlSeatsRow1[0]; }
    }

    public string Row1Seat2
    {
        get { return HlSeatsRow1[1]; }
    }

    public string Row1Seat3
    {
        get { return HlSeatsRow1[2]; }
    }

    public string Row1Seat4
    {
        get { return CenterSeatsRow1[0]; }
    }

    public string Row1Seat5
    {
        get { return CenterSeatsRow1[1]; }
    }

    public string Row1Seat6
    {
        get { return CenterSeatsRow1[2]; }
    }

    public string Row1Seat7
    {
        get { return CenterSeatsRow1[3]; }
    }

    public string Row1Seat8
    {
        get { return CenterSeatsRow1[4]; }
    }

    public string Row1Seat9
    {
        get { return HrSeatsRow1[0]; }
    }

    public string Row1Seat10
    {
        get { return HrSeatsRow1[1]; }
    }

    public string Row1Seat11
    {
        get { return HrSeatsRow1[2]; }
    }

    /// <summary>
    /// The row-2 arrays have the same 3/5/3 lengths as row 1, but the getters below read only the
    /// first 2, 4 and 2 entries, giving an eight-seat second row. The populate methods depend on
    /// this when they shift row-2 values one slot left for right-to-left numbering.
    /// </summary>
    public string[] HlSeatsRow2 { get; set; }

    public string[] CenterSeatsRow2 { get; set; }

    public string[] HrSeatsRow2 { get; set; }

    public string Row2Seat1
    {
        get { return HlSeatsRow2[0]; }
    }

    public string Row2Seat2
    {
        get { return HlSeatsRow2[1]; }
    }

    public string Row2Seat3
    {
        get { return CenterSeatsRow2[0]; }
    }

    public string Row2Seat4
    {
        get { return CenterSeatsRow2[1]; }
    }

    public string Row2Seat5
    {
        get { return CenterSeatsRow2[2]; }
    }

    public string Row2Seat6
    {
        get { return CenterSeatsRow2[3]; }
    }

    public string Row2Seat7
    {
        get { return HrSeatsRow2[0]; }
    }

    public string Row2Seat8
    {
        get { return HrSeatsRow2[1]; }
    }

    #endregion SeatNumbers

    #region Required Seating Message

    /// <summary>
    /// Set by GetRowStandard or GetRowAlternate to a note that suits the chosen layout; it keeps
    /// its previous value when neither of them runs.
    /// </summary>
    private string _message;

    public string Message
    {
        get { return _message; }
        set
        {
            _message = value;
            OnPropertyChanged("Message");
        }
    }

    #endregion Required Seating Message

    #endregion Properties

    #region Constructor

    private LabelSchemeLayoutSubControlViewModel()
    {
        Rows = new string[6];
        AltRows = new string[18];
        // The standard layout is the default; GetRowData switches to the alternate layout only
        // when the manual seat scheme is selected.
        RowLabelVisible = true;

        GetRowData();

        // The seat arrays must exist before GetSeatData writes into them by index, and their
        // lengths set how many seats each block shows.
        HlSeatsRow1 = new string[3];
        CenterSeatsRow1 = new string[5];
        HrSeatsRow1 = new string[3];

        HlSeatsRow2 = new string[3];
        CenterSeatsRow2 = new string[5];
        HrSeatsRow2 = new string[3];

        GetSeatData();
    }

    /// <summary>
    /// Does nothing unless both sub-controls report Initialized, in which case the arrays keep
    /// their nulls or earlier values. A Manual seat numbering scheme selects the alternate 18-label
    /// layout; every other scheme type uses the standard six-label one.
    /// </summary>
    private void GetRowData()
    {
        if (RowNumberSubControlViewModel.Initialized && SeatNumberSubControlViewModel.Initialized) {
            if (SeatNumberSubControlViewModel.Instance.SelectedSeatNumberScheme.SchemeType == SeatNumberSchemeType.Manual) {
                GetRowAlternate();
            }
            else {
                GetRowStandard();
            }
        }
    }

    /// <summary>
    /// The rows collection is indexed up to MaximumRowsAvailable - 1, so PopulateRowIdentifiers
    /// must return at least that many entries.
    /// </summary>
    private void GetRowStandard()
    {
        RowLabelVisible = true;
        RowIdentifierScheme current = RowNumberSubControlViewModel.Instance.SelectedRowIdentifierScheme;
        ObservableCollection<RowIdentifier> rows = RowIdentifier.PopulateRowIdentifiers(current);

        int counter = 0;
        // Copies the first four rows, stopping early when the scheme has fewer.
        while (counter < 4 && counter < current.MaximumRowsAvailable) {
            Rows[counter] = rows[counter].Description;
            counter++;
        }
        // Slots 4 and 5 hold the scheme's last two rows. For example, MaximumRowsAvailable = 26
        // gives rows 0 to 3, then rows 24 and 25. With exactly five rows only one row remains, so
        // slot 5 gets "ERROR".
        if (counter < current.MaximumRowsAvailable) {
            if (counter == (current.MaximumRowsAvailable - 1)) {
                Rows[4] = rows[counter].Description;
                Rows[5] = "ERROR";
            }
            else {
                counter = current.MaximumRowsAvailable - 2;
                Rows[4] = rows[counter].Description;
                counter++;
                Rows[5] = rows[counter].Description;
            }
        }
        else {
            // With four rows or fewer, every unfilled slot gets "ERROR"; for example, three rows
            // leave slots 3 to 5 as "ERROR".
            while (counter < 6) {
                Rows[counter] = "ERROR";
                counter++;
            }
        }

        Message = "Sample layout assumes all rows are placed in the same section.";
    }

    /// <summary>
    /// Each pass of the outer loop takes four consecutive rows, skips the next ten, then takes two
    /// more. A pass therefore consumes sixteen rows and yields six labels, and three passes fill
    /// all eighteen slots. Example with 100 rows: the labels come from rows 0 to 3, 14 to 15, 16 to
    /// 19, 30 to 31, 32 to 35 and 46 to 47.
    /// </summary>
    private void GetRowAlternate()
    {
        RowLabelVisible = false;
        RowIdentifierScheme current = RowNumberSubControlViewModel.Instance.SelectedRowIdentifierScheme;
        ObservableCollection<RowIdentifier> rows = RowIdentifier.PopulateRowIdentifiers(current);

        int labelCounter = 0, rowCounter = 0;
        // The labelCounter < 16 test is checked only between passes. After two passes it is 12, so
        // the third pass runs and ends at exactly 18.
        while (labelCounter < 16 && rowCounter < current.MaximumRowsAvailable) {
            for (int i = 0; i < 4; i++) {
                AltRows[labelCounter] = rows[rowCounter].Description;
                labelCounter++;
                rowCounter++;
                // This break leaves only the for loop; the jump of ten below then pushes
                // rowCounter past the end, which exits the outer loop. Example: 10 rows give
                // labels from rows 0 to 3 only, and the rest become "ERR".
                if (rowCounter >= current.MaximumRowsAvailable) {
                    break;
                }
            }
            rowCounter += 10;
            // Ends the pass when the ten-row skip runs past the last row, so rows inside the
            // skipped span are never shown.
            if (rowCounter >= current.MaximumRowsAvailable) {
                break;
            }
            // A break in this loop ends the pass, and the while condition then sees rowCounter at
            // the end and stops.
            for (int i = 0; i < 2; i++) {
                AltRows[labelCounter] = rows[rowCounter].Description;
                labelCounter++;
                rowCounter++;
                if (rowCounter >= current.MaximumRowsAvailable) {
                    break;
                }
            }
        }

        // When fewer than 18 labels were produced, every slot from the first unfilled one onward
        // reads "ERR".
        if (labelCounter < 18) {
            for (int i = labelCounter; i < 18; i++) {
                AltRows[i] = "ERR";
            }
        }

        Message = "Sample layout assumes all rows are placed in the same section.  Note that rows on center vs. end aligned references may not be placed sequentially relative to each other.  Recommended practice is to place each group of references in individual seat sections.";
    }

    /// <summary>
    /// Runs only once the seat numbering sub-control is Initialized, and a scheme type not listed
    /// leaves the seat arrays unchanged. Even/odd, sequential groups and manual all go through
    /// PopulateSeatsGroups and differ only in step size and source data.
    /// </summary>
    private void GetSeatData()
    {
        if (SeatNumberSubControlViewModel.Initialized) {
            switch (SeatNumberSubControlViewModel.Instance.SelectedSeatNumberScheme.SchemeType) {
                case SeatNumberSchemeType.NumericalEvenOdd:
                    PopulateSeatsGroups(SeatNumberSchemeType.NumericalEvenOdd);
                    break;

                case SeatNumberSchemeType.NumericalSequential:
                    PopulateSeatsSequential();
                    break;

                case SeatNumberSchemeType.NumericalSequentialGroups:
                    PopulateSeatsGroups(SeatNumberSchemeType.NumericalSequentialGroups);
                    break;

                case SeatNumberSchemeType.Manual:
                    PopulateSeatsGroups(SeatNumberSchemeType.Manual);
                    break;
            }
        }
    }

    /// <summary>
    /// Numbers the whole row as one run across the house-left, center and house-right blocks,
    /// starting at the sequential scheme's start number. Row 2 has three fewer visible seats, so
    /// its values are offset to keep its own run continuous.
    /// </summary>
    private void PopulateSeatsSequential()
    {
        SeatNumberScheme current = SeatNumberSubControlViewModel.Instance.SelectedSeatNumberScheme;
        int initialSeatNumber = current.SequentialScheme.StartNumber;
        RowOrientation direction = current.SequentialScheme.Orientation;
        int seatNumber = initialSeatNumber;
        // HouseLeft numbering runs left to right. Example with start 1: row 1 shows 1-3, 4-8,
        // 9-11. Row 2's arrays get 1-3, 3-7 and 7-9 (1 is subtracted in the center and 2 in house
        // right), so its getters show 1, 2 | 3-6 | 7, 8.
        if (direction == RowOrientation.HouseLeft) {
            for (int i = 0; i < HlSeatsRow1.Length; i++) {
                HlSeatsRow1[i] = seatNumber.ToString();
                HlSeatsRow2[i] = seatNumber.ToString();
                seatNumber++;
            }
            for (int i = 0; i < CenterSeatsRow1.Length; i++) {
                CenterSeatsRow1[i] = seatNumber.ToString();
                CenterSeatsRow2[i] = (seatNumber - 1).ToString();
                seatNumber++;
            }
            for (int i = 0; i < HrSeatsRow1.Length; i++) {
                HrSeatsRow1[i] = seatNumber.ToString();
                HrSeatsRow2[i] = (seatNumber - 2).ToString();
                seatNumber++;
            }
        }
        else {
            // Otherwise numbering runs right to left from the last house-right index, and each
            // row-2 value goes one slot to the left. Example with start 1: row 1 shows 11, 10, 9 |
            // 8-4 | 3, 2, 1 and row 2 shows 8, 7 | 6-3 | 2, 1. The last slot of each row-2 array
            // is not written here, and no getter reads it.
            for (int i = HrSeatsRow1.Length - 1; i >= 0; i--) {
                HrSeatsRow1[i] = seatNumber.ToString();
                if (i > 0) {
                    HrSeatsRow2[i - 1] = seatNumber.ToString();
                }
                seatNumber++;
            }
            for (int i = CenterSeatsRow1.Length - 1; i >= 0; i--) {
                CenterSeatsRow1[i] = seatNumber.ToString();
                if (i > 0) {
                    CenterSeatsRow2[i - 1] = (seatNumber - 1).ToString();
                }
                seatNumber++;
            }
            for (int i = HlSeatsRow1.Length - 1; i >= 0; i--) {
                HlSeatsRow1[i] = seatNumber.ToString();
                if (i > 0) {
                    HlSeatsRow2[i - 1] = (seatNumber - 2).ToString();
                }
                seatNumber++;
            }
        }
    }

    /// <summary>
    /// Numbers each block independently from its own start number and orientation. House left and
    /// house right step by 2 for even/odd and manual schemes and by 1 otherwise, while the center
    /// block always steps by 1.
    /// </summary>
    private void PopulateSeatsGroups(SeatNumberSchemeType schemeType)
    {
        int increment = 1;
        if (schemeType == SeatNumberSchemeType.NumericalEvenOdd || schemeType == SeatNumberSchemeType.Manual) {
            increment = 2;
        }
        SeatNumberScheme current = SeatNumberSubControlViewModel.Instance.SelectedSeatNumberScheme;
        SeatNumberSchemeData centerScheme;
        SeatNumberSchemeData hlScheme;
        SeatNumberSchemeData hrScheme;

        int initialHouseLeft;
        int initialCenter;
        int initialHouseRight;
        // Manual takes center data from SequentialScheme, house left from OddScheme and house
        // right from EvenScheme; the other types use CenterScheme, HLScheme and HRScheme.
        if (schemeType == SeatNumberSchemeType.Manual) {
            centerScheme = current.SequentialScheme;
            hlScheme = current.OddScheme;
            hrScheme = current.EvenScheme;
            initialCenter = centerScheme.StartNumber;
            initialHouseLeft = hlScheme.StartNumber;
            initialHouseRight = hrScheme.StartNumber;
        }
        else {
            centerScheme = current.CenterScheme;
            hlScheme = current.HLScheme;
            hrScheme = current.HRScheme;
            initialCenter = centerScheme.StartNumber;
            initialHouseLeft = hlScheme.StartNumber;
            initialHouseRight = hrScheme.StartNumber;
        }

        int seatNumber = initialHouseLeft;
        // HouseLeft orientation counts up from the left edge of the block, and row 2 repeats row
        // 1's first values. Example: start 2 with step 2 gives row 1 as 2, 4, 6 and row 2 as 2, 4.
        if (hlScheme.Orientation == RowOrientation.HouseLeft) {
            for (int i = 0; i < HlSeatsRow1.Length; i++) {
                HlSeatsRow1[i] = seatNumber.ToString();
                HlSeatsRow2[i] = seatNumber.ToString();
                seatNumber += increment;
            }
        }
        else {
            // Other orientations count from the right edge, shifting row-2 values one slot left so
            // both rows end with the start number. Example: start 1 with step 2 gives row 1 as 5,
            // 3, 1 and row 2 as 3, 1.
            for (int i = HlSeatsRow1.Length - 1; i >= 0; i--) {
                HlSeatsRow1[i] = seatNumber.ToString();
                if (i > 0) {
                    HlSeatsRow2[i - 1] = seatNumber.ToString();
                }
                seatNumber += increment;
            }
        }

        seatNumber = initialCenter;
        // The center block uses the same two orientation branches, but always with a step of 1.
        if (centerScheme.Orientation == RowOrientation.HouseLeft) {
            for (int i = 0; i < CenterSeatsRow1.Length; i++) {
                CenterSeatsRow1[i] = seatNumber.ToString();
                CenterSeatsRow2[i] = seatNumber.ToString();
                seatNumber++;
            }
        }
        else {
            for (int i = CenterSeatsRow1.Length - 1; i >= 0; i--) {
                CenterSeatsRow1[i] = seatNumber.ToString();
                if (i > 0) {
                    CenterSeatsRow2[i - 1] = seatNumber.ToString();
                }
                seatNumber++;
            }
        }

        seatNumber = initialHouseRight;
        if (hrScheme.Orientation == RowOrientation.HouseLeft) {
            for (int i = 0; i < HrSeatsRow1.Length; i++) {
                HrSeatsRow1[i] = seatNumber.ToString();
                HrSeatsRow2[i] = seatNumber.ToString();
                seatNumber += increment;
            }
        }
        else {
            for (int i = HrSeatsRow1.Length - 1; i >= 0; i--) {
                HrSeatsRow1[i] = seatNumber.ToString();
                if (i > 0) {
                    HrSeatsRow2[i - 1] = seatNumber.ToString();
                }
                seatNumber += increment;
            }
        }
    }

    #endregion Constructor

    #region Data Change

    /// <summary>
    /// Skips all work when RowNumberSubControlViewModel.Instance is null. The arrays are refilled
    /// first and the notifications raised afterwards, so bound views read the new values. The
    /// notifications are needed because the arrays are changed in place and raise nothing
    /// themselves.
    /// </summary>
    public void UpdateLayoutData()
    {
        if (RowNumberSubControlViewModel.Instance != null) {
            GetRowData();
            GetSeatData();
            UpdateRowProperties();
            UpdateSeatProperties();
        }
    }

    /// <summary>
    /// These names are passed as strings, so they must match the getter names exactly.
    /// </summary>
    private void UpdateRowProperties()
    {
        OnPropertyChanged("Row1Label");
        OnPropertyChanged("Row2Label");
        OnPropertyChanged("Row3Label");
        OnPropertyChanged("Row4Label");
        OnPropertyChanged("Row5Label");
        OnPropertyChanged("Row6Label");

        OnPropertyChanged("AltRow1Label");
        OnPropertyChanged("AltRow2Label");
        OnPropertyChanged("AltRow3Label");
        OnPropertyChanged("AltRow4Label");
        OnPropertyChanged("AltRow5Label");
        OnPropertyChanged("AltRow6Label");
        OnPropertyChanged("AltRow7Label");
        OnPropertyChanged("AltRow8Label");
        OnPropertyChanged("AltRow9Label");
        OnPropertyChanged("AltRow10Label");
        OnPropertyChanged("AltRow11Label");
        OnPropertyChanged("AltRow12Label");
        OnPropertyChanged("AltRow13Label");
        OnPropertyChanged("AltRow14Label");
        OnPropertyChanged("AltRow15Label");
        OnPropertyChanged("AltRow16Label");
        OnPropertyChanged("AltRow17Label");
        OnPropertyChanged("AltRow18Label");
    }

    private void UpdateSeatProperties()
    {
        OnPropertyChanged("Row1Seat1");
        OnPropertyChanged("Row1Seat2");
        OnPropertyChanged("Row1Seat3");
        OnPropertyChanged("Row1Seat4");
        OnPropertyChanged("Row1Seat5");
        OnPropertyChanged("Row1Seat6");
        OnPropertyChanged("Row1Seat7");
        OnPropertyChanged("Row1Seat8");
        OnPropertyChanged("Row1Seat9");
        OnPropertyChanged("Row1Seat10");
        OnPropertyChanged("Row1Seat11");

        OnPropertyChanged("Row2Seat1");
        OnPropertyChanged("Row2Seat2");
        OnPropertyChanged("Row2Seat3");
        OnPropertyChanged("Row2Seat4");
        OnPropertyChanged("Row2Seat5");
        OnPropertyChanged("Row2Seat6");
        OnPropertyChanged("Row2Seat7");
        OnPropertyChanged("Row2Seat8");
    }

    /// <summary>
    /// Drops the shared instance; the next Instance read runs the constructor again against
    /// whichever schemes are selected then.
    /// </summary>
    internal static void CloseSettings()
    {
        _instance = null;
    }

    #endregion Data Change
}

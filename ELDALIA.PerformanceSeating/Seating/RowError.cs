/*
 * Immutable error record that pairs a RowErrorType with a message and implements
 * IPBError<RowErrorType>.
 */
using ELDALIA.PBUtils.ErrorProcessing;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class RowError : IPBError<RowErrorType>
    {
        public RowErrorType ErrorType { get; }
        public string ErrorMessage { get; }

        public RowError(RowErrorType errorType, string errorMessage)
        {
            ErrorType = errorType;
            ErrorMessage = errorMessage;
        }
    }
}

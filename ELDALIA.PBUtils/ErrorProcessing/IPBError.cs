namespace ELDALIA.PBUtils.ErrorProcessing
{
    /// <summary>
    /// An error of a given category with its message.
    /// </summary>
    public interface IPBError<T>
    {
        T ErrorType { get; }
        string ErrorMessage { get; }
    }
}

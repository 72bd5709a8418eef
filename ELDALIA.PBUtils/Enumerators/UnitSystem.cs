/*
 * The two measurement systems a value can be given in.
 */
namespace ELDALIA.PBUtils.Enumerators
{
    public enum UnitSystem
    {
        Metric,
        Imperial
    }
}

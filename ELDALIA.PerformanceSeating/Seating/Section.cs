/*
 * Public seating section type whose only member is a parameterless constructor.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
    public class Section
    {
        public Section() { }
    }
}

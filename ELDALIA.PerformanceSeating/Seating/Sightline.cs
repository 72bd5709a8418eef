/*
 * Public sightline type whose only member is a parameterless constructor.
 */
namespace ELDALIA.PerformanceSeating.Seating
{
    public class Sightline
    {
        public Sightline() { }
    }
}

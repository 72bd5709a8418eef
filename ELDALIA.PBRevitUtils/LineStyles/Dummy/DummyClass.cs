namespace ELDALIA.PBRevitUtils.LineStyles.Dummy
{
    /// <summary>
    /// Has no members and nothing uses it.
    /// </summary>
    internal class DummyClass
    {
    }
}

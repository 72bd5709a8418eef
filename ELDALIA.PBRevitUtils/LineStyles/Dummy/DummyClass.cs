namespace ELDALIA.PBRevitUtils.LineStyles.Dummy
{
    /// <summary>
    /// Has no members and is not used in the code shown.
    /// </summary>
    internal class DummyClass
    {
    }
}

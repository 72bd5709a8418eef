namespace ELDALIA.PBRevitUtils.Parameters
{
    /// <summary>
    /// A shared parameter that an add-in's families carry, by the definition (GUID and name) it is
    /// found under.
    /// </summary>
    public class ParameterSetting
    {
        public SharedParameterDefinition SharedParameterDefinition { get; }

        public ParameterSetting(SharedParameterDefinition sharedParameterDefinition)
        {
            SharedParameterDefinition = sharedParameterDefinition;
        }
    }
}

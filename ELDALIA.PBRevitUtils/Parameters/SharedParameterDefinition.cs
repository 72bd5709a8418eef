using System;

namespace ELDALIA.PBRevitUtils.Parameters
{
    /// <summary>
    /// The definition of a shared parameter: its GUID and name, as the shared-parameter file or a
    /// family gives them.
    /// </summary>
    public class SharedParameterDefinition : ISharedParameterDefinition
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Type ConvertedParameterType { get; }
        public bool IsValid { get; set; }
        public Guid Guid { get; set; }
        public bool IsUserModifiable { get; set; }
        public bool IsVisible { get; set; }

        public SharedParameterDefinition(Guid guid, string name)
        {
            Guid = guid;
            Name = name;
        }
    }
}

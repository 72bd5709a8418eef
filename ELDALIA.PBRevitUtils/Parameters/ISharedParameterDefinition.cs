using System;

namespace ELDALIA.PBRevitUtils.Parameters
{
    /// <summary>
    /// Defines a shared parameter definition that extends <see cref="IParameterDefinition"/> 
    /// with GUID and visibility information.
    /// </summary>
    public interface ISharedParameterDefinition : IParameterDefinition
    {
        /// <summary>
        /// Gets or sets the unique identifier (GUID) of the shared parameter definition.
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the shared parameter is user modifiable.
        /// </summary>
        bool IsUserModifiable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the shared parameter is visible in the UI.
        /// </summary>
        bool IsVisible { get; set; }
    }
}

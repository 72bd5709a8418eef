using System;

namespace ELDALIA.PBRevitUtils.Parameters
{
    /// <summary>
    /// Defines a basic parameter definition.
    /// </summary>
    public interface IParameterDefinition
    {
        /// <summary>
        /// Gets or sets the ID of the parameter definition.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the parameter definition.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the parameter definition.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets the type of the converted parameter.
        /// </summary>
        Type ConvertedParameterType { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the definition is valid.
        /// </summary>
        bool IsValid { get; set; }
    }
}

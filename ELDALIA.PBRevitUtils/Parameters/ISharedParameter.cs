using System;
using Autodesk.Revit.DB;

namespace ELDALIA.PBRevitUtils.Parameters
{
    /// <summary>
    /// Defines a shared parameter with extended metadata.
    /// </summary>
    public interface ISharedParameter
    {
        /// <summary>
        /// Gets or sets the underlying shared parameter definition.
        /// </summary>
        SharedParameterDefinition Definition { get; set; }

        /// <summary>
        /// Gets the globally unique identifier.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the parameter group identifier.
        /// </summary>
        ForgeTypeId Group { get; }

        /// <summary>
        /// Gets or sets the parameter group.
        /// </summary>
        string ParameterGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is an instance parameter.
        /// </summary>
        bool IsInstance { get; set; }
    }
}

using System;
using Autodesk.Revit.DB;

namespace ELDALIA.PBRevitUtils.Parameters
{
    /// <summary>
    /// A shared parameter with the group and kind (instance or type) it is added to a family
    /// under. ParameterGroup holds the group's type id; without one there is no Group and the
    /// parameter cannot be added.
    /// </summary>
    public class SharedParameter : ISharedParameter
    {
        public SharedParameterDefinition Definition { get; set; }
        public Guid Guid => Definition.Guid;
        public string Name => Definition.Name;
        public ForgeTypeId Group => string.IsNullOrEmpty(ParameterGroup) ? null : new ForgeTypeId(ParameterGroup);
        public string ParameterGroup { get; set; }
        public bool IsInstance { get; set; }

        /// <summary>A parameter of the shared-parameter file; the caller chooses its group and kind.</summary>
        public SharedParameter(ExternalDefinition definition)
        {
            Definition = new SharedParameterDefinition(definition.GUID, definition.Name);
        }

        /// <summary>A shared parameter a family already has, with its group and kind.</summary>
        public SharedParameter(FamilyParameter parameter)
        {
            Definition = new SharedParameterDefinition(parameter.GUID, parameter.Definition.Name);
            ParameterGroup = parameter.Definition.GetGroupTypeId()?.TypeId;
            IsInstance = parameter.IsInstance;
        }
    }
}

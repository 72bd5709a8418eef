using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Parameters;

namespace ELDALIA.PerformanceRigging.Core.Commands.Helpers
{
    /// <summary>
    /// The shared parameters of the lineset families, found on an instance by GUID whatever their
    /// names: LinesetDistance (length from the locator plane), LinesetNumber and LinesetName (text),
    /// LinesetReferencePlane (text: the locator plane's name) and DynamicScheduling (integer flag).
    /// A lineset also carries the seating families' Venue parameter (the venue's description).
    /// </summary>
    public static class RiggingSharedParameterSettings
    {
        public static readonly Guid LinesetDistanceGuid = new Guid("{EE91AB01-B850-4342-9C7E-A9C3E317D5ED}");
        public static readonly Guid LinesetNumberGuid = new Guid("{B011700C-B40C-40CC-B421-5EE72A3BB006}");
        public static readonly Guid LinesetNameGuid = new Guid("{7DA74A46-EEA9-4B8C-BAB9-CE94FD79FD13}");
        public static readonly Guid LinesetReferencePlaneGuid = new Guid("{673191C4-D017-4EBB-B6BF-FDEB79085DD9}");
        public static readonly Guid DynamicSchedulingGuid = new Guid("{DC56476E-3BBD-47E2-A051-225C64660E69}");

        private static readonly IList<ParameterSetting> Settings = new List<ParameterSetting>
        {
            new ParameterSetting(new SharedParameterDefinition(LinesetDistanceGuid, "LinesetDistance")),
            new ParameterSetting(new SharedParameterDefinition(LinesetNumberGuid, "LinesetNumber")),
            new ParameterSetting(new SharedParameterDefinition(LinesetNameGuid, "LinesetName"))
        };

        /// <summary>The setting of the shared parameter with this GUID, when the element carries it; else null.</summary>
        public static ParameterSetting GetParameterSetting(Element element, Guid guid)
        {
            return Settings.FirstOrDefault(setting => setting.SharedParameterDefinition.Guid == guid && element.get_Parameter(guid) != null);
        }
    }
}

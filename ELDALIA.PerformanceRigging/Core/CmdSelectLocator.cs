/*
 * Stores a picked reference plane as the locator for a group of linesets and updates their
 * distance from it. Execute first collects any pre-selected elements that pass
 * Lineset.IsValidLineset, then opens a transaction and asks the user to pick the plane.
 * Pre-selected linesets are used when there are any; otherwise LinesetLocator finds linesets
 * within a fixed distance of the plane. Each lineset gets the locator name written to it and its
 * distance parameter recalculated before the transaction commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.PerformanceRigging.Core.Commands.Helpers;
using ELDALIA.PerformanceSeating.Revit.core;
using LogCommands = ELDALIA.PBUtils.PBLogger.LogCommands;

namespace ELDALIA.PerformanceRigging.Core
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CmdSelectLocator : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            TrialPromptHelper.ShowIfNeeded();

            try
            {
                LogCommands.LogCommandStart(GetPath());
                // Search radius passed to GetLinesetsWithinDistance; it is used only when nothing
                // valid was pre-selected.
                double distTolerance = 50;
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                Document doc = uidoc.Document;

                // Read before any pick, so the user's current selection decides which path is
                // taken.
                IList<Element> selected = ReturnUserPreSelectedLinesetElements(uidoc);

                using (Transaction t = new Transaction(doc, "SetReferenceLocator"))
                {
                    LogCommands.LogVerbose("Setting Reference Locator....");
                    t.Start();
                    IList<Lineset> linesets = new List<Lineset>();
                    // The pick runs while the transaction is open. Returning on a null result
                    // leaves the using block, which disposes the transaction without committing
                    // it.
                    ReferencePlane? baseRp = UserSelectLinesetRp(uidoc);
                    if (baseRp == null)
                    {
                        return Result.Failed;
                    }

                    LinesetLocator locator = new LinesetLocator(baseRp);

                    // Pre-selected elements are wrapped, and only those whose Lineset reports
                    // IsValid are kept. These also get dynamic scheduling switched on, which the
                    // distance-search path does not do here.
                    if (selected.Count > 0)
                    {
                        foreach (Element e in selected)
                        {
                            Lineset ls = new Lineset(doc, e);
                            if (ls.IsValid)
                            {
                                ls.SetDynamicScheduling(true);
                                linesets.Add(ls);
                            }
                        }
                    }
                    else
                    {
                        // If nothing was pre-selected, find linesets within a certain distance of the reference plane
                        linesets = locator.GetLinesetsWithinDistance(distTolerance);
                    }

                    foreach (Lineset ls in linesets)
                    {
                        LinesetHelper.SetReferencePlaneParameter(ls.LinesetElement, locator.LocatorName);
                        // Recalculates the lineset's distance relative to baseRp through the
                        // locator.
                        locator.UpdateLinesetDistanceParameter(ls, baseRp);
                        LogCommands.LogVerbose($"Setting Reference Plane for Lineset: {ls.Number} at {locator.LocatorName}");
                    }

                    DialogOk.Show("Lineset Reference Plane Stored", "Performance Rigging", DialogImage.StopSign);
                    t.Commit();
                }

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // Also catches exceptions from the pick, such as the one Revit raises when the
                // user cancels PickObject, so cancelling ends as Failed.
                LogCommands.LogError(nameof(CmdSelectLocator), e);
                LogCommands.LogCommandComplete(GetPath());
                return Result.Failed;
            }
        }

        /// <summary>
        /// Returns null when the picked element is not a ReferencePlane.
        /// </summary>
        private static ReferencePlane? UserSelectLinesetRp(UIDocument uidoc)
        {
            SelectionFilterReferencePlane selectionFilterReference = new SelectionFilterReferencePlane();
            Reference pickedRef = uidoc.Selection.PickObject(ObjectType.Element, selectionFilterReference);
            return uidoc.Document.GetElement(pickedRef.ElementId) is ReferencePlane referencePlane ? referencePlane : null;
        }

        /// <summary>
        /// Returns an empty list when nothing is selected; otherwise keeps only elements accepted
        /// by Lineset.IsValidLineset.
        /// </summary>
        private static IList<Element> ReturnUserPreSelectedLinesetElements(UIDocument uidoc)
        {
            List<Element> selected = new List<Element>();
            ICollection<ElementId> selectedElements = uidoc.Selection.GetElementIds();
            if (!selectedElements.Any())
            {
                return selected;
            }

            selected.AddRange(selectedElements.Select(eleId => uidoc.Document.GetElement(eleId)).Where(Lineset.IsValidLineset));
            return selected;
        }

        /// <summary>
        /// Builds the fully qualified class name used in this command's log entries.
        /// </summary>
        public static string GetPath()
        {
            return typeof(CmdSelectLocator).Namespace + ".CmdSelectLocator";
        }
    }
}

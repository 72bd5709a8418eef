using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils;
using ELDALIA.PBRevitUtils.Exceptions;
using ELDALIA.PBUtils;
using ELDALIA.PBUtils.PBLogger;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    /// <summary>
    /// Static helpers that read and change category visibility and look up subcategories by name.
    /// </summary>
    public static class CategoryCommands
    {
        /// <summary>
        /// Returns true if the provided category is visible in the provided view.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool GetCategoryViewVisibility(View view, Category category)
        {
            // A missing category counts as not visible, so callers need no null check of their
            // own.
            if (category == null)
                return false;
            return !view.GetCategoryHidden(category.Id);
        }

        /// <summary>
        /// Sets the visibility of a category in a view.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="category"></param>
        /// <param name="visible"></param>
        /// <exception cref="InvalidViewException"></exception>
        public static void SetCategoryViewVisibility(View view, Category category, bool visible)
        {
            // Checked first so that categories the view cannot hide raise a clear error before the
            // set call is made.
            if (category == null || !view.CanCategoryBeHidden(category.Id))
                throw new InvalidViewException($"Category {category?.Name} in view {view.Name} cannot be changed");
            // The view stores a hidden flag, so the requested visibility is inverted before it is
            // written.
            view.SetCategoryHidden(category.Id, !visible);
        }

        /// <summary>
        /// Returns the subcategory with name subCategoryName for the category provided
        /// </summary>
        /// <param name="doc">The document</param>
        /// <param name="subCategoryName">The name of the subcategory being fetched</param>
        /// <returns>The subcategory, or null if not found</returns>
        public static Category GetSubCategory(Document doc, BuiltInCategory category, string subCategoryName)
        {
            // Name matching is exact and case-sensitive, and the first match wins.
            foreach (Category cate in doc.Settings.Categories[category].SubCategories)
            {
                if (cate.Name == subCategoryName)
                {
                    return cate;
                }
            }
            // Null means no subcategory of that name exists under the category.
            return null;
        }
    }
}

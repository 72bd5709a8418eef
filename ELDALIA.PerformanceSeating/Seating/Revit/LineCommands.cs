using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils;
using ELDALIA.PBUtils.PBLogger;
using MessageBox = System.Windows.MessageBox;

namespace ELDALIA.PerformanceSeating.Seating.Revit
{
    /// <summary>
    /// Manages line style subcategories under the Lines category. Callers are responsible for any
    /// transaction the changes need.
    /// </summary>
    public static class LineCommands
    {
        /// <summary>
        /// Creates a category for line type
        /// </summary>
        /// <param name="subCategoryName">The name of the sub category</param>
        /// <param name="color">The RGB Revit Color Class</param>
        /// <param name="lineWeight">Line weight of lines in this category</param>
        /// <param name="lsType">The graphics style type we are editing. Projection or Cut</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns>True if successful</returns>
        public static bool CreateLineCategory(string subCategoryName, Autodesk.Revit.DB.Color color, int lineWeight, GraphicsStyleType lsType, Document doc)
        {
            // Gives false when a subcategory of that name already exists, and leaves that
            // subcategory unchanged.
            return CreateLineSubcategory(subCategoryName, color, lineWeight, lsType, doc);
        }

        /// <summary>
        /// Deletes the category for linetype
        /// </summary>
        /// <param name="subCategoryName">The name of the sub category</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns>True if successful</returns>
        public static bool DeleteLineCategory(string subCategoryName, Document doc)
        {
            try
            {
                // Deleting a name that does not exist still counts as success.
                Category lineStyleCat = LineCommands.GetLineStyleSubCategory(subCategoryName, doc);
                if (lineStyleCat is not null)
                {
                    doc.Delete(lineStyleCat.Id);
                }
            }
            catch
            {
                // Any error during the delete is reported as false and not rethrown.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the category with name subCategoryName for Line type
        /// </summary>
        /// <param name="subCategoryName">The name of the category being fetched</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns>The category, or null if not found</returns>
        public static Category GetLineStyleSubCategory(string subCategoryName, Document doc)
        {
            // Matching is exact and case-sensitive against the names of the Lines subcategories.
            foreach (Category cate in doc.Settings.Categories[BuiltInCategory.OST_Lines].SubCategories)
            {
                if (cate.Name == subCategoryName)
                {
                    return cate;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the name of the linestyle category
        /// </summary>
        /// <param name="originalName">The original name of the category</param>
        /// <param name="newName">The new name of the category</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns></returns>
        public static bool UpdateLineCategoryName(string originalName, string newName, Document doc)
        {
            try
            {
                // An unknown name gives a null category, and the resulting exception turns into
                // false.
                Category category = GetLineStyleSubCategory(originalName, doc);
                ElementId categoryId = category.Id;
                //rename the category
                Element elt = doc.GetElement(categoryId);
                // The category is renamed through its element, and a name that is invalid or
                // already in use fails here and returns false.
                elt.Name = newName;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates the color of the linestyle category
        /// </summary>
        /// <param name="name">The name of the category</param>
        /// <param name="color">The color of the category</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns></returns>
        public static bool UpdateLineCategoryColor(string name, Autodesk.Revit.DB.Color color, Document doc)
        {
            try
            {
                // A missing subcategory leads to an exception here, and that becomes a false
                // result.
                Category category = GetLineStyleSubCategory(name, doc);
                category.LineColor = color;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updates line weight of a subcategory
        /// </summary>
        /// <param name="name">The name of the subcategory</param>
        /// <param name="lineWeight">The weight of the line</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns></returns>
        public static bool UpdateLineCategoryWeight(string name, int lineWeight, GraphicsStyleType type, Document doc)
        {
            try
            {
                Category category = GetLineStyleSubCategory(name, doc);
                // The weight applies only to the given graphics style type, either projection or
                // cut.
                category.SetLineWeight(lineWeight, type);
            }
            catch
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Creates a category for line type
        /// </summary>
        /// <param name="subCategoryName">The name of the linestyle</param>
        /// <param name="color">The color</param>
        /// <param name="lineWeight">The weight of the line</param>
        /// <param name="doc">The Revit Document</param>
        /// <returns>True if newly created, False if not</returns>
        private static bool CreateLineSubcategory(string subCategoryName, Autodesk.Revit.DB.Color color, int lineWeight, GraphicsStyleType lsType, Document doc)
        {
            //if category found with name already, return false
            Category theCategory = LineCommands.GetLineStyleSubCategory(subCategoryName, doc);
            // The duplicate check comes before NewSubcategory, which would otherwise fail on a
            // name that is already taken.
            if (theCategory is not null)
                return false;

            Categories cates = doc.Settings.Categories;
            Category lineCat = cates[BuiltInCategory.OST_Lines];
            // Colour and weight are set only after the subcategory exists, because both are
            // properties of the new category.
            Category lineSubCat = cates.NewSubcategory(lineCat, subCategoryName);

            lineSubCat.LineColor = color;
            lineSubCat.SetLineWeight(lineWeight, lsType);
            return true;
        }
    }
}

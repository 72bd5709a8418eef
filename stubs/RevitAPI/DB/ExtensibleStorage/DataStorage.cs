// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>An element that exists only to carry extensible-storage entities.</summary>
    public class DataStorage : Element
    {
        private DataStorage(Document document) : base(document)
        {
        }

        /// <summary>Adds a new, empty storage element to the document.</summary>
        public static DataStorage Create(Document document)
        {
            if (document is null)
            {
                throw new Exceptions.ArgumentNullException(nameof(document));
            }

            var dataStorage = new DataStorage(document);
            document.AddElement(dataStorage);
            return dataStorage;
        }
    }
}

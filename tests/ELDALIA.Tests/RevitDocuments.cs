/*
 * Gives tests a fresh project document and runs each change in its own started and committed
 * transaction. If the delegate throws, Commit is skipped and the using block disposes the
 * transaction.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace ELDALIA.Tests
{
    /// <summary>Documents on the Revit stand-in, and changes made in a committed transaction.</summary>
    internal static class RevitDocuments
    {
        public static Document Project() => new Document(new Application(), "Venue");

        public static T Change<T>(Document doc, Func<T> change)
        {
            using (var transaction = new Transaction(doc, "Test"))
            {
                transaction.Start();
                T result = change();
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Wraps the action to return 0, so both overloads use one transaction path.
        /// </summary>
        public static void Change(Document doc, Action change) => Change(doc, () => { change(); return 0; });
    }
}

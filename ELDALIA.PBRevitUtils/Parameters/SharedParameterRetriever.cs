/*
 * Reads shared parameter definitions from the application's shared parameter file and from a
 * family document, and adds a file definition to a family. LoadParameter links the two. It looks
 * up the requested parameter's GUID among the file's external definitions and adds the matching
 * definition to the family.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ELDALIA.PBRevitUtils.Parameters
{
    public class SharedParameterRetriever
    {
        public IList<ExternalDefinition> RetrieveDefinitionsFromFile(Document doc)
        {
            // Null here means no shared parameter file could be opened; the method then returns
            // null rather than an empty list.
            var definitionsFile = doc.Application.OpenSharedParameterFile();
            if (definitionsFile is null)
                return null;

            var definitions = new List<ExternalDefinition>();
            foreach (DefinitionGroup group in definitionsFile.Groups)
            {
                foreach (var definition in group.Definitions)
                {
                    if (definition is ExternalDefinition exDef)
                        definitions.Add(exDef);
                }
            }
            return definitions;
        }

        public IList<SharedParameter> RetrieveParametersFromFile(Document doc)
        {
            // Passes on the null from RetrieveDefinitionsFromFile, so this returns null when no
            // shared parameter file is available.
            return RetrieveDefinitionsFromFile(doc)?.Select(item => new SharedParameter(item)).ToList();
        }

        public IList<SharedParameter> RetrieveParametersFromFamilyDocument(Document doc)
        {
            if (!doc.IsFamilyDocument)
                return null;

            var parameters = new List<SharedParameter>();

            foreach (var parameter in doc.FamilyManager.Parameters)
            {
                // Only parameters flagged as shared are kept; family-only parameters are skipped.
                if (((FamilyParameter)parameter).IsShared)
                {
                    parameters.Add(new SharedParameter(parameter as FamilyParameter));
                }
            }

            return parameters;
        }

        public FamilyParameter LoadParameter(Document doc, ISharedParameter parameter)
        {
            if (!doc.IsFamilyDocument)
                return null;

            var definitions = RetrieveDefinitionsFromFile(doc);
            var definition = definitions?.FirstOrDefault(o => o.GUID == parameter.Guid);
            // Null covers both a missing shared parameter file and a GUID that the file does not
            // contain.
            if (definition is null)
                return null;

            if (!TryGetParameterGroup(parameter, out var parameterGroup))
                return null;
            
            // Adds the parameter to the family as a type or instance parameter according to
            // IsInstance. As a document change, this needs an open transaction.
            return doc.FamilyManager.AddParameter(definition, parameterGroup, parameter.IsInstance);
        }

        private bool TryGetParameterGroup(ISharedParameter parameter, out ForgeTypeId paramGroup)
        {
            paramGroup = parameter.Group;
            return paramGroup != null;
        }
    }
}

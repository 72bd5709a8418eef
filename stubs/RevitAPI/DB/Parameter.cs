// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>The kind of value a parameter holds.</summary>
    public enum StorageType
    {
        Integer,
        Double,
        String,
        ElementId
    }

    /// <summary>
    /// A value an element carries, found by its shared-parameter GUID or its built-in id. A value
    /// is read and set as the parameter's own storage type; a set of another type, or of a
    /// read-only parameter, changes nothing and gives false.
    /// </summary>
    public class Parameter
    {
        private readonly Element _element;
        private object _value;

        internal Parameter(Element element, string name, Guid guid, StorageType storageType, object value)
        {
            _element = element;
            Definition = new InternalDefinition(name, null);
            GUID = guid;
            StorageType = storageType;
            _value = value ?? Default(storageType);
        }

        internal Parameter(Element element, BuiltInParameter builtInParameter, StorageType storageType, object value)
            : this(element, builtInParameter.ToString(), Guid.Empty, storageType, value)
        {
            BuiltInParameter = builtInParameter;
        }

        /// <summary>The parameter's name; read by the host as it prints elements.</summary>
        public Definition Definition { get; }

        internal Guid GUID { get; }

        internal BuiltInParameter? BuiltInParameter { get; }

        internal StorageType StorageType { get; }

        /// <summary>Host only: a parameter the user can't change, such as one driven by a formula.</summary>
        public bool IsReadOnly { get; set; }

        public string AsString() => StorageType == StorageType.String ? (string)_value : null;

        public int AsInteger() => StorageType == StorageType.Integer ? (int)_value : 0;

        public double AsDouble() => StorageType == StorageType.Double ? (double)_value : 0;

        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)_value : null;

        /// <summary>The value as the user sees it: numbers as text, an element by its name.</summary>
        public string AsValueString() => StorageType switch
        {
            StorageType.ElementId => _element.Document.GetElement((ElementId)_value)?.Name,
            StorageType.String => (string)_value,
            _ => Convert.ToString(_value, CultureInfo.InvariantCulture)
        };

        public bool Set(string value) => SetValue(StorageType.String, value);

        public bool Set(int value) => SetValue(StorageType.Integer, value);

        public bool Set(double value) => SetValue(StorageType.Double, value);

        public bool Set(ElementId value) => SetValue(StorageType.ElementId, value);

        internal Parameter CopyFor(Element element) =>
            BuiltInParameter is BuiltInParameter builtIn
                ? new Parameter(element, builtIn, StorageType, _value) { IsReadOnly = IsReadOnly }
                : new Parameter(element, Definition.Name, GUID, StorageType, _value) { IsReadOnly = IsReadOnly };

        internal static object Default(StorageType storageType) => storageType switch
        {
            StorageType.Integer => 0,
            StorageType.Double => 0.0,
            StorageType.String => string.Empty,
            _ => ElementId.InvalidElementId
        };

        private bool SetValue(StorageType storageType, object value)
        {
            if (storageType != StorageType || IsReadOnly)
            {
                return false;
            }

            object old = _value;
            _element.Document.Change(() => _value = old, _element);
            _value = value;
            return true;
        }
    }
}

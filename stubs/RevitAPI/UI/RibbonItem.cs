// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.Windows.Media;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>A panel of a ribbon tab and the items on it, in the order they were added.</summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IList<RibbonItem> GetItems() => _items.ToList();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (_items.Any(item => item.Name == itemData.Name))
            {
                throw new Exceptions.ArgumentException($"Panel \"{Name}\" already has an item named \"{itemData.Name}\".");
            }

            RibbonItem item = RibbonItem.From(itemData);
            _items.Add(item);
            return item;
        }

        /// <summary>Adds three items stacked in one slot.</summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) =>
            new[] { item1, item2, item3 }.Select(AddItem).ToList();

        /// <summary>The stand-in keeps no layout, so a separator leaves no mark.</summary>
        public void AddSeparator()
        {
        }
    }

    /// <summary>An item on a ribbon panel, made from its data, which holds its texts and images.</summary>
    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Data = data;
        }

        public string Name => Data.Name;

        public string ItemText { get; set; }

        public string ToolTip { get => Data.ToolTip; set => Data.ToolTip = value; }

        public string LongDescription { get => Data.LongDescription; set => Data.LongDescription = value; }

        public ImageSource ToolTipImage { get => Data.ToolTipImage; set => Data.ToolTipImage = value; }

        internal RibbonItemData Data { get; }

        internal static RibbonItem From(RibbonItemData data) => data switch
        {
            PushButtonData pushButton => new PushButton(pushButton),
            SplitButtonData splitButton => new SplitButton(splitButton),
            TextBoxData textBox => new TextBox(textBox),
            ComboBoxData comboBox => new ComboBox(comboBox),
            _ => throw new Exceptions.ArgumentException($"A panel can't hold a {data.GetType().Name}.")
        };
    }

    /// <summary>A button, showing its data's text.</summary>
    public abstract class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData data) : base(data)
        {
            ItemText = data.Text;
        }
    }

    /// <summary>A button that runs a command: a class of an assembly file, enabled as its availability class says.</summary>
    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public string AvailabilityClassName { get; set; }
    }

    /// <summary>A button that drops down its member push buttons.</summary>
    public class SplitButton : RibbonButton
    {
        private readonly List<PushButton> _items = new List<PushButton>();

        internal SplitButton(SplitButtonData data) : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => _items.ToList();
    }

    /// <summary>A text field, whose value the user enters.</summary>
    public class TextBox : RibbonItem
    {
        private object _image;

        internal TextBox(TextBoxData data) : base(data)
        {
        }

        public event EventHandler<TextBoxEnterPressedEventArgs> EnterPressed;

        public object Value { get; set; }

        public string PromptText { get; set; }

        public double Width { get; set; }

        public bool ShowImageAsButton { get; set; }

        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }

        /// <summary>Host only: the user types the value and presses Enter.</summary>
        public void Enter(object value)
        {
            Value = value;
            EnterPressed?.Invoke(this, new TextBoxEnterPressedEventArgs());
        }
    }

    /// <summary>A drop-down list of members, one of them current.</summary>
    public class ComboBox : RibbonItem
    {
        private ComboBoxMember _current;
        private object _image;

        internal ComboBox(ComboBoxData data) : base(data)
        {
        }

        public event EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged;

        public ImageSource Image { get => (ImageSource)_image; set => _image = value; }

        /// <summary>The member chosen; the first added until another is chosen (the host only sets it, as the user).</summary>
        public ComboBoxMember Current
        {
            get => _current;
            set
            {
                _current = value;
                CurrentChanged?.Invoke(this, new ComboBoxCurrentChangedEventArgs(value));
            }
        }

        public ComboBoxMember AddItem(ComboBoxMemberData memberData)
        {
            var member = new ComboBoxMember(memberData);
            _current ??= member;
            return member;
        }
    }

    /// <summary>A member of a combo box.</summary>
    public class ComboBoxMember : RibbonButton
    {
        internal ComboBoxMember(ComboBoxMemberData data) : base(data)
        {
        }
    }
}

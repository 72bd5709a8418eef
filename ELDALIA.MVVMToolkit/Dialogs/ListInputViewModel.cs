/*
 * Keeps a working copy of the caller's entries that Add, Edit and Delete change while Show holds
 * the dialog open through DialogService. SelectedIndex and ItemText are the state all three
 * commands share: choosing an entry copies its text into ItemText, Add and Edit read ItemText, and
 * Edit and Delete act on the entry at the index. The combo, help and prompt settings are plain
 * properties the caller sets before Show.
 */
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Windows.Input;
using ELDALIA.MVVMToolkit.Dialogs.Data;
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// A list to edit: Add puts the typed text in as a new entry under the chosen combo entry,
    /// Edit gives the selected entry the typed text, Delete removes the selected entry unless it
    /// is in use. The caller reads ListItems back when OK is clicked.
    /// </summary>
    public class ListInputViewModel : BaseDialogViewModel
    {
        private int _nextId;
        private int _selectedIndex;
        private string _itemText;

        public string Title { get; }
        public string Message { get; }
        public ObservableCollection<IListItem> ListItems { get; }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                OnPropertyChanged();
                // An index out of range, such as -1, leaves ItemText as it was.
                if (SelectedItem != null) ItemText = SelectedItem.Description;
            }
        }

        public string ItemText
        {
            get => _itemText;
            set
            {
                _itemText = value;
                OnPropertyChanged();
            }
        }

        public bool ComboEnabled { get; set; }
        public string ComboMessage { get; set; }
        public ObservableCollection<ListItem> ComboboxItems { get; set; }
        public ListItem SelectedComboboxItem { get; set; }

        public bool HelpEnabled { get; set; }
        public string HelpFilePath { get; set; }
        public string HelpTopic { get; set; }

        public ICommand AddCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand HelpCommand { get; }

        /// <summary>
        /// Null for any index outside the list, such as -1, or one equal to Count.
        /// </summary>
        private IListItem SelectedItem =>
            _selectedIndex >= 0 && _selectedIndex < ListItems.Count ? ListItems[_selectedIndex] : null;

        public ListInputViewModel(ObservableCollection<ListItem> listItems, string title, string message, int selectedIndex)
        {
            // A new collection of the same items: Add and Delete leave the caller's collection as
            // it was, but Edit changes the caller's ListItem objects themselves.
            ListItems = new ObservableCollection<IListItem>(listItems);
            Title = title;
            Message = message;
            // Must follow the ListItems assignment, since the setter reads SelectedItem; it also
            // fills ItemText with the chosen entry's text.
            SelectedIndex = selectedIndex;
            // New entries take ids above every id listed at the start, deleted ones included.
            _nextId = listItems.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            AddCommand = new RelayCommand(OnAdd);
            EditCommand = new RelayCommand(OnEdit);
            DeleteCommand = new RelayCommand(OnDelete);
            HelpCommand = new RelayCommand(parameter => Help.ShowHelp(null, HelpFilePath, HelpNavigator.Topic, HelpTopic));
        }

        public void Show()
        {
            new DialogService().ShowDialog(this);
        }

        private void OnAdd(object parameter)
        {
            if (string.IsNullOrWhiteSpace(ItemText)) return;
            // With starting ids 3 and 7, _nextId is 8, so the next two entries get 8 and 9. Parent
            // is the combo choice and may be null.
            ListItems.Add(new ListItem(ItemText, _nextId++, false) { Parent = SelectedComboboxItem });
            // Selecting the new entry runs the SelectedIndex setter, which copies its text back
            // into ItemText.
            SelectedIndex = ListItems.Count - 1;
        }

        private void OnEdit(object parameter)
        {
            if (SelectedItem == null || string.IsNullOrWhiteSpace(ItemText)) return;
            // On a ListItem this setter raises PropertyChanged, so the list shows the new text.
            SelectedItem.Description = ItemText;
        }

        private void OnDelete(object parameter)
        {
            if (SelectedItem == null || SelectedItem.IsUsed) return;
            ListItems.RemoveAt(_selectedIndex);
        }
    }
}

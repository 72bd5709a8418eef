/*
 * A list entry whose description setter notifies bindings, so an Edit in the list dialog shows at
 * once; the id and in-use flag are fixed at construction.
 */
using ELDALIA.MVVMToolkit.BaseClass;

namespace ELDALIA.MVVMToolkit.Dialogs.Data
{
    public class ListItem : BaseViewModel, IListItem
    {
        private string _description;

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged();
            }
        }

        public int Id { get; }
        public IListItem Parent { get; set; }
        public bool IsUsed { get; }

        public ListItem(string description, int id, bool isUsed)
        {
            // Sets the field directly, so building an entry raises no PropertyChanged.
            _description = description;
            Id = id;
            IsUsed = isUsed;
        }
    }
}

namespace ELDALIA.MVVMToolkit.Dialogs.Data
{
    /// <summary>
    /// An entry of a list dialog: its text, its id, the entry it belongs to, and whether it is in
    /// use (an entry in use can't be deleted).
    /// </summary>
    public interface IListItem
    {
        string Description { get; set; }
        int Id { get; }
        IListItem Parent { get; set; }
        bool IsUsed { get; }
    }
}

using ELDALIA.MVVMToolkit.BaseClass;

namespace ELDALIA.PBUtils
{
    /// <summary>
    /// Base of bindable data models: raises PropertyChanged for the property named.
    /// </summary>
    public abstract class BaseModelData : BaseViewModel
    {
    }
}

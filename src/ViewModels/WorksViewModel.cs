using 文字转语音.Common;

namespace 文字转语音.ViewModels
{
    /// <summary>
    /// Works' DataContext; nothing binds to it yet.
    /// </summary>
    public class WorksViewModel : ViewModelBase
    {
    }
}

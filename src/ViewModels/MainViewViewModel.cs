using 文字转语音.Common;

namespace 文字转语音.ViewModels
{
    /// <summary>
    /// MainWindow's DataContext; nothing binds to it yet.
    /// </summary>
    public class MainViewViewModel : ViewModelBase
    {
    }
}

// Stand-in for Panuon.WPF (not served by any registry here): the one type this program names,
// in a handler signature.
using System.Windows;

namespace Panuon.WPF
{
    public class SelectedValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
    }
}

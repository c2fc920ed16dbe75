// Stand-in for the HandyControl WPF control library (not served by any registry here): only the
// members this program calls, under the same XAML namespace and CLR names.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>
    /// An indeterminate progress line.
    /// </summary>
    public class LoadingLine : ContentControl
    {
        public LoadingLine()
        {
            Height = 4;
            Content = new ProgressBar { IsIndeterminate = true, Height = 4 };
        }
    }

    public class TransitioningContentControl : ContentControl
    {
    }

    public static class InfoElement
    {
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(null));

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);
    }

    /// <summary>
    /// Shows a message in a small window that closes itself after a few seconds.
    /// </summary>
    public static class Growl
    {
        public static void Info(string message, string token = "") => Show(message, Brushes.SteelBlue);

        public static void Warning(string message, string token = "") => Show(message, Brushes.DarkOrange);

        public static void Success(string message, string token = "") => Show(message, Brushes.SeaGreen);

        public static void Error(string message, string token = "") => Show(message, Brushes.Firebrick);

        private static void Show(string message, Brush background)
        {
            var window = new Window
            {
                Content = new TextBlock { Text = message, Foreground = Brushes.White, Margin = new Thickness(16, 10, 16, 10) },
                Background = background,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += delegate
            {
                timer.Stop();
                window.Close();
            };
            window.Show();
            timer.Start();
        }
    }
}

using System.Windows;

namespace Tools.SqQuery2Excel.Client
{
    /// <summary>
    /// Tells the user what happened in a message box titled with the caption.
    /// </summary>
    public static class Log
    {
        public static void Error(string caption, string message)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void Info(string caption, string message)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void Warn(string caption, string message)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}

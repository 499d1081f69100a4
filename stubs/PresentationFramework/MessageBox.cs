// Stand-in for WPF's System.Windows.MessageBox, which does not run under Mono: the message goes
// to standard error instead of a dialog.
namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
        }
    }
}

// Stand-in for WinForms' MessageBox, which runs only on Windows: it writes the text to standard error.
namespace System.Windows.Forms
{
    public static class MessageBox
    {
        /// <summary>
        /// Returns void; WinForms returns a DialogResult.
        /// </summary>
        public static void Show( string text )
        {
            Console.Error.WriteLine( text );
        }
    }
}

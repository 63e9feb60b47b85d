using System;
using System.Windows.Forms;

namespace ScanBook
{
    static class Program
    {
        /// <summary>
        /// Shows Form1, which copies the calendars while it loads and then closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}

using System.Diagnostics;
using System.Windows.Forms;

namespace Helpers
{
    class Progress
    {
        /// <summary>
        /// Shows a message to the user and returns the button chosen.
        /// </summary>
        public static DialogResult UIMessage(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, Application.ProductName, buttons, icon);
        }

        /// <summary>
        /// Writes a message to the log: the trace listeners that the program's config names.
        /// </summary>
        public static void LogMessage(string message, TraceEventType eventType)
        {
            Trace.WriteLine(message, eventType.ToString());
        }
    }
}

using System;
using System.Diagnostics;
using System.Windows.Forms;
using Helpers;

namespace Accpac
{
    /// <summary>
    /// The program's link to the Accpac ERP.
    /// </summary>
    public class Controller
    {
        /// <summary>
        /// Shows the error to the user and logs it whole.
        /// </summary>
        public void ReportErrors(Exception ex)
        {
            Progress.UIMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Progress.LogMessage(ex.ToString(), TraceEventType.Error);
        }
    }
}

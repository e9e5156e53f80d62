/*
 * Event arguments carrying a single progress message string for import notifications.
 */
using System;

namespace PLS.Data.Events
{
    public class ImportProgressChanged : EventArgs
    {
        public string EventString { get; set; }
        public ImportProgressChanged(string eventstring)
        {
            EventString = eventstring;
        }
    }
}

using System;

namespace PLS.Data
{
    /// <summary>
    /// Export progress as two strings, e.g. day EventString out of SecondString; "0" and "0" when
    /// the export is done.
    /// </summary>
    public class ExportChangedEvent : EventArgs
    {
        public string EventString { get; set; }
        public string SecondString { get; set; }
        public ExportChangedEvent(string eventstring, string secondstring)
        {
            EventString = eventstring;
            SecondString = secondstring;
        }
    }
}

/*
 * Event data that carries one settable text describing progress while work is still running.
 */
using System;

namespace OfficeToolPlus.Export
{
    public class ProcessingEventArgs : EventArgs
    {
        public ProcessingEventArgs(string progressInfo)
        {
            ProgressInfo = progressInfo;
        }

        public string ProgressInfo { get; set; }
    }
}

/*
 * Event data that carries one settable message when an operation reports finishing.
 */
using System;

namespace OfficeToolPlus.Export
{
    public class FinishedEventArgs : EventArgs
    {
        public FinishedEventArgs(string Message)
        {
            this.Message = Message;
        }

        public string Message { get; set; }
    }
}

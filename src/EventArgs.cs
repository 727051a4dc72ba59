/*
 * Generic event arguments carrying a single payload of type T, set once in the constructor and
 * exposed read-only as EventData.
 */
using System;
using System.Security.Permissions;

namespace TrueSuite.FPR
{
    public class EventArgs<T> : EventArgs
    {
        private T eventData;

        public EventArgs(T eventData)
        {
            this.eventData = eventData;
        }

        public T EventData
        {
            get
            {
                return this.eventData;
            }
        }
    }
}

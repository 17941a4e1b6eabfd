/*
 * Holds one login history event, adding a local-time view of its UTC timestamp.
 */
using System;

namespace AlviVio.Mobile.Web
{
    public class ProfielGeschiedenisEvent
    {
        public int LoginEventID { get; set; }
        public int fkLoginID { get; set; }
        public string EventType { get; set; }
        public string EventDescription { get; set; }
        public string IP { get; set; }
        public DateTime TimeStampUTC { get; set; }
        /// <summary>
        /// This is worked out again on every read and never stored; a timestamp whose Kind is
        /// Unspecified is treated as UTC.
        /// </summary>
        public DateTime TimeStampLocal {  get { return TimeStampUTC.ToLocalTime(); } }
    }
}

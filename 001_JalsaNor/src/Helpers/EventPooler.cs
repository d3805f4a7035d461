using System;

namespace JalsaNor.Helpers
{
    /// <summary>
    /// Passes progress between screens: one side sets EventIdentifier and calls InvokeEvent, and
    /// every PoolMakerEvent handler gets the info stamped with that identifier.
    /// </summary>
    public class EventPooler
    {
        private static readonly EventPooler instance = new EventPooler();
        public static EventPooler Instance
        {
            get { return instance; }
        }
        public string EventIdentifier { get; set; }
        public event EventHandler<PoolerEvent> PoolMakerEvent;

        public void InvokeEvent(PoolerEventInfo info)
        {
            info.Identifier = EventIdentifier;
            PoolMakerEvent?.Invoke(this, new PoolerEvent(info));
        }
    }

    public class PoolerEventInfo
    {
        public string Identifier { get; set; }
        public int Value { get; set; }
    }

    public class PoolerEvent : EventArgs
    {
        private PoolerEventInfo EventInfo;
        public PoolerEvent(PoolerEventInfo value) { EventInfo = value; }
        public PoolerEventInfo GetInfo() { return EventInfo; }
    }
}

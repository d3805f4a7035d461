/*
 * Carries what a dialog needs: its texts, link, position, button and dialog kinds, any extra data,
 * an item id, an edit-text value and title, and a device. It can also hand a chosen TimeSpan back
 * to a subscriber. triggerEvent wraps the time in a TimeEvent and raises TimerDialogResultEvent,
 * and the handler reads it back with GetInfo.
 */
using System;
using MelsaLix.Models.DbModel;
using JalsaNor.Helpers;

namespace JalsaNor.Models
{
    public class DialogModel
    {
        public string F_Header { get; set; }
        public string F_Content { get; set; }
        public string F_Link { get; set; }
        public NordaDor.DialogPosition F_DialogPosition { get; set; }
        public NordaDor.ButtonType F_ButtonType { get; set; }
        public NordaDor.BottomDialogType F_BottomDialogType { get; set; }
        public NordaDor.CenterDialogType centerDialogType { get; set; }
        public object F_AddistionalData { get; set; }
        public string F_ItemID { get; set; }
        public bool F_FloatingMode { get; set; }
        public string F_EditTextVal { get; set; }
        public string F_EditTextTitle { get; set; }
        
        public T_Device device { get; set; }

        public event TimerDialogEvent TimerDialogResultEvent;

        /// <summary>
        /// Nothing happens when no handler is subscribed, because the invoke is null-conditional.
        /// </summary>
        public void triggerEvent(TimeSpan time)
        {
            TimerDialogResultEvent?.Invoke(this, new TimeEvent(time));
        }
    }

    /// <summary>
    /// Wraps one TimeSpan, which is set once in the constructor.
    /// </summary>
    public class TimeEvent : EventArgs
    {
        private TimeSpan EventInfo;

        public TimeEvent(TimeSpan value)
        {
            EventInfo = value;
        }

        public TimeSpan GetInfo()
        {
            return EventInfo;
        }
    }
}

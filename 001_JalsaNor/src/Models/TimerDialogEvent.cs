/*
 * Delegate type for handlers that receive a TimeEvent from a source.
 */
namespace JalsaNor.Models
{
    public delegate void TimerDialogEvent(object source, TimeEvent e);
}

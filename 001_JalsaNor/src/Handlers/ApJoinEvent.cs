/*
 * Delegate type for handlers that receive an ApEvent from a source.
 */
namespace JalsaNor.Handlers
{
    public delegate void ApJoinEvent(object source, ApEvent e);
}

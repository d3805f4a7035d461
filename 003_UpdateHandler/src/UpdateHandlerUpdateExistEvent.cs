/*
 * Declares the handler signature taking a sender and a ServerResponseEvent argument.
 */
namespace UpdateHandler
{
    public delegate void UpdateHandlerUpdateExistEvent(object source, ServerResponseEvent e);
}

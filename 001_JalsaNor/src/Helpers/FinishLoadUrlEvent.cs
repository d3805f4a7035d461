/*
 * Delegate type for handlers receiving a LoadUrlEvent when loading finishes.
 */
namespace JalsaNor.Helpers
{
    public delegate void FinishLoadUrlEvent(object source, LoadUrlEvent e);
}

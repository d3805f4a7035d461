/*
 * Delegate type for handlers receiving a LoadUrlEvent when loading starts.
 */
namespace JalsaNor.Helpers
{
    public delegate void StartLoadUrlEventt(object source, LoadUrlEvent e);
}

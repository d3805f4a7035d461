/*
 * Join-event handler delegate plus an enum of three configuration kinds.
 */
namespace JalsaNor.Handlers
{
    public delegate void SmartJoinEvent(object source, JoinEvent e);

    public enum SmartJoinType
    {
        SmartConfig,
        ApConfig,
        ManualConfig
    }
}

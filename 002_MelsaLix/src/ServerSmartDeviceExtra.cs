namespace MelsaLix.NordaDor
{
    /// <summary>
    /// DeviceExtra numbers the timeline loads for a door lock: its user list (the extra that the
    /// lock-user screen saves as 10) and its schedule list (APIClient.MessageExtraType.Schedule).
    /// A namespace rather than a class, so that files importing MelsaLix keep their own NordaDor.
    /// </summary>
    public enum ServerSmartDeviceExtra
    {
        load_custom_list = 10,
        load_custom_schedule_list = APIClient.MessageExtraType.Schedule
    }
}

/*
 * Reports a device's update state, percent and answer ID; each status has two equal-valued names,
 * and a new instance reads inprogress, value 0.
 */
using MelsaLix;
using Newtonsoft.Json;

namespace MelsaLix.Models.PropertyModel
{
    public class DeviceUpdateStatusModel
    {
        public string deviceID { get; set; }
        public DeviceUpdateStatus Status { get; set; }
        public string answerID { get; set; }
        public int percent { get; set; }
    }
}

namespace MelsaLix.Models.PropertyModel
{
    public enum DeviceUpdateStatus
    {
        inprogress,
        done,
        failed,
        Start = inprogress,
        Success = done,
        Fail = failed
    }
}

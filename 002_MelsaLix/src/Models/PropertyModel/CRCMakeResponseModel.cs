/*
 * Carries a device ID string and a MAC address string, neither validated.
 */
using MelsaLix;
using Newtonsoft.Json;

namespace MelsaLix.Models.PropertyModel
{
    public class CRCMakeResponseModel
    {
        public string deviceID { get; set; }
        public string macAddress { get; set; }
    }
}

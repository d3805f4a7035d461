/*
 * Pairs a device ID with a flag for whether its command was done.
 */
namespace MelsaLix.Models.OperatingModel
{
    public class SceneResultModel
    {
        public string deviceID { get; set; }
        public bool CommandDone { get; set; }
    }
}

/*
 * Carries a digital output device's feedback: either one channel's action result or the status of
 * every channel, as FeedbackType says.
 */
namespace MelsaLix.Models.OperatingModel
{
    public class DigitalOutputFeedbackModel
    {
        public string deviceID { get; set; }
        public int totalChannels { get; set; }
        public int[] ChannelsStatus { get; set; }
        public int ActChannelNo { get; set; }
        public int ActChannelStatus { get; set; }
        public bool IsFeedBackError { get; set; }
        public DigitalOutputFeedbackType FeedbackType { get; set; }
    }
}

namespace MelsaLix.Models.OperatingModel
{
    /// <summary>
    /// ActResponse: one channel acted (ActChannelStatus); StatusResponsePercentage: every channel's level.
    /// </summary>
    public enum DigitalOutputFeedbackType
    {
        ActResponse,
        StatusResponsePercentage,
        /// <summary>
        /// Aliases that share the values 0 and 1 with the two members above.
        /// </summary>
        ActChannelStatus = ActResponse,
        ChannelsStatus = StatusResponsePercentage
    }
}

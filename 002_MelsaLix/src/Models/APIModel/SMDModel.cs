/*
 * Pairs a smart device's UID with its product code for API calls.
 */
namespace MelsaLix.Models.APIModel
{
    public class SMDModel
    {
        #region Properties
        public string F_UID { get; set; }

        public string F_ProductCode { get; set; }
        #endregion
    }
}

namespace MelsaLix.Models.APIModel
{
    public class ServerMessageModel
    {
        #region Enums
        /// <summary>
        /// Written by position: 0 success, 1 error, 2 timeout.
        /// </summary>
        public enum ServerResponseCode
        {
            ActionSuccess,
            ActionError,
            ActionTimeOut
        } 
        #endregion
        #region Properties
        public ServerResponseCode ResponseCode { get; set; }

        public string Description { get; set; } 
        #endregion
    }
}

namespace UpdateHandler.Models
{
    public class ServerMessageModel
    {
        #region Attributes


        /// <summary>
        /// Gets or sets the last value of The response code.
        /// </summary>
        /// <value>The response code.</value>
        public ServerResponseCode ResponseCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last value of The description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get;
            set;
        }

        #endregion

        #region Enumurators

        /// <summary>
        /// Server response code.
        /// </summary>
        public enum ServerResponseCode
        {
            /// <summary>
            /// The action success.
            /// </summary>
            ActionSuccess,
            /// <summary>
            /// The action error.
            /// </summary>
            ActionError,
            /// <summary>
            /// The action time out.
            /// </summary>
            ActionTimeOut,
        }
        #endregion
    }
}

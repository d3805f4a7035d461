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
            ActionTimeOut,
            // The app's screens name these three answers their own way, most switches in this
            // order: success, an error in the answer, no usable answer (APIClient reports every
            // failure as ActionTimeOut). So every name below is one of the three values, and each
            // screen sees what the server sent.
            Success = ActionSuccess, success = ActionSuccess, Succeed = ActionSuccess,
            Successful = ActionSuccess, Ok = ActionSuccess, OK = ActionSuccess, Pass = ActionSuccess,
            Valid = ActionSuccess, Normal = ActionSuccess, Owner = ActionSuccess,
            OperationSuccessfull = ActionSuccess, AddDeviceSucessfully = ActionSuccess,
            ACTION_SMART_DEVICE_SHARE_LIST_SUCCEEDED = ActionSuccess,
            Fail = ActionError, NotOk = ActionError, NotPass = ActionError, Invalid = ActionError,
            Unsuccessful = ActionError, ErrorSend = ActionError, UserExist = ActionError,
            UserNotExist = ActionError, UserNotFound = ActionError, UserNotShared = ActionError,
            UserNoOwner = ActionError, NotOwner = ActionError, notOwner = ActionError,
            Not_Owner = ActionError, NoPrivilege = ActionError, NoOwnerSubUser = ActionError,
            VerificationCodeDontMatch = ActionError, FileNotFound = ActionError,
            CheckConnection = ActionError, errorResponseNoOwnerToApplyScanary = ActionError,
            DeviceRegiteredByThisUser = ActionError, ACTION_SMART_DEVICE_SHARE_LIST_FAILURE = ActionError,
            Timeout = ActionTimeOut, TimeOut = ActionTimeOut, Failed = ActionTimeOut,
            Error = ActionTimeOut, error = ActionTimeOut, ERROR = ActionTimeOut,
            ServerError = ActionTimeOut, ServerNoResponse = ActionTimeOut,
            Not_Connected_To_Server = ActionTimeOut, ACTION_SERVER_ERROR = ActionTimeOut,
            ErrorGet = ActionTimeOut, Other = ActionTimeOut, Empty = ActionTimeOut, bad = ActionTimeOut,
            APIProblem = ActionTimeOut, Not_Found = ActionTimeOut,
            DeviceRegiteredByAnotherUser = ActionTimeOut, OwnerDeviceMsgProtocolDismatch = ActionTimeOut
        } 
        #endregion
        #region Properties
        public ServerResponseCode ResponseCode { get; set; }

        public string Description { get; set; } 
        #endregion
    }
}

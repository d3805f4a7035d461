using MelsaLix.Models.OperatingModel;

namespace JalsaNor.Helpers
{
    /// <summary>
    /// Request codes of the scene screen's dialogs; the same numbers as NordaDor.RequestCode, so
    /// TV_PowerMode's 44 comes back as switchDialogAddSceneDevice.
    /// </summary>
    public enum DialogEnum
    {
        switch_scene = NordaDor.RequestCode.SetSenarioName_SenarioActivtiy,
        bottom_delete = NordaDor.RequestCode.DeleteScene_SenarioActivtiy,
        switchDialogAddSceneDevice = NordaDor.RequestCode.SceneCount_tvPowerMode_SenarioActivity,
        deviceScene = NordaDor.RequestCode.DeviceSceneEditSave_ScenarioAcivity
    }

    /// <summary>
    /// Request codes the list adapters start their delete dialogs with, as their activities'
    /// OnActivityResult reads them (RoomManagementController reads the room's as 20).
    /// </summary>
    public enum ActivityResultEnum
    {
        RemoveRoom = NordaDor.RequestCode.RoomManagement_DeleteRoom,
        DeleteLockUser = NordaDor.RequestCode.DeleteLockUser,
        DeleteScheduleUser = NordaDor.RequestCode.DeleteScheduleUser
    }

    /// <summary>
    /// A device's F_Extra11 after pairing: 1 the server holds it for this user, -1 it does not,
    /// so HomeActivity offers it to the server again and the settings screens treat it as a
    /// local device of the user's own (the -1 that they test).
    /// </summary>
    public enum ConnectionServerStatus
    {
        Successfull = 1,
        Failed = -1
    }

    /// <summary>
    /// F_Extra2 of a curtain scene command, as UAPClient reads it into CurtainModeType.
    /// </summary>
    public enum CurtainMode
    {
        OnOff = CurtainMotorModel.CurtainModeType.Action,
        Precent = CurtainMotorModel.CurtainModeType.PercentageAction
    }

    /// <summary>
    /// F_Extra3 of a curtain scene command in OnOff mode, as UAPClient reads it into MotorStatus.
    /// </summary>
    public enum CurtainOnOff
    {
        Open = CurtainMotorModel.MotorStatus.Open,
        Stop = CurtainMotorModel.MotorStatus.Stop,
        Close = CurtainMotorModel.MotorStatus.Close
    }

    /// <summary>
    /// The "Login" extra that LoginActivity reads: 0 sign-in, 2 sign-up.
    /// </summary>
    public enum LoginPage
    {
        SignIn = NordaDor.TargetKey.Login,
        Register = NordaDor.TargetKey.Register
    }
}

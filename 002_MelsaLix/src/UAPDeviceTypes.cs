namespace MelsaLix
{
    /// <summary>
    /// Device-type numbers (T_Device.F_DeviceType) as the scene parsers switch on them; the same
    /// numbers as the literal cases of GetSceneItemForDevice.
    /// </summary>
    internal static class OpCodes
    {
        public enum Device_Type_Relay
        {
            RELAY_1 = 1,
            RELAY_2 = 2,
            RELAY_3 = 3,
            RELAY_4 = 4,
            RELAY_8 = 8,
            CURTAIN_9 = 9,
            THERMOSTAT_10 = 10,
            CURTAIN_11 = 11,
            IR_12 = 12,
            RELAY_13 = 13,
            RELAY_15 = 15,
            RGB_16 = 16
        }
    }

    internal static class UAPGram
    {
        /// <summary>
        /// Constants rather than an enum, so that they compare with the int F_DeviceType in case labels.
        /// </summary>
        public static class DeviceType
        {
            public const int Uap1Switch = 1;
            public const int Uap2Switch = 2;
            public const int Uap3Switch = 3;
            public const int Uap4Switch = 4;
            public const int Uap8Switch = 8;
            public const int UapCurtain = 9;
            public const int UapThermostat = 10;
            public const int Uap10Curtain = 11;
            public const int UapIRTransmites = 12;
            public const int UapSw1 = 13;
            public const int UapSw2 = 15;
            public const int UapBLEMesh = 16;
        }
    }
}

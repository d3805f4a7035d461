/*
 * Carries one read or write of a device memory range (start address, byte length, data) plus the
 * memory's size, version and whether a modify succeeded.
 */
using MelsaLix;
using Newtonsoft.Json;
using System;

namespace MelsaLix.Models.PropertyModel
{
    public class MemoryBackUpRestoreModel
    {
        public string deviceID { get; set; }
        public MemoryBackUpAndRestoreTypeOfSetting TypeOfSetting { get; set; }
        public int MemoryID { get; set; }
        public long StartAddress { get; set; }
        /// <summary>
        /// A short, so lengths above 32767 cannot be held.
        /// </summary>
        public short lenght { get; set; }
        public byte[] Data { get; set; }
        public long MemorySize { get; set; }
        public String MemoryVersion { get; set; }
        public bool IsModifySuccessful { get; set; }
        public enum MemoryBackUpAndRestoreTypeOfSetting { Read, Modify, parameter }
    }
}

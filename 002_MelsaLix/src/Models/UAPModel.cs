/*
 * Holds one UAP message's header fields and raw bytes; GeneralOvenModel takes the device ID from
 * src.
 */
using System;
using Android.Runtime;
using MelsaLix;

namespace MelsaLix.Models
{
    public class UAPModel
    {
        public long src { get; set; }
        public long dst { get; set; }
        public string ver { get; set; }
        public int seq { get; set; }
        public int nop { get; set; }
        public byte typ { get; set; }
        public Byte[] msg { get; set; }
    }
}

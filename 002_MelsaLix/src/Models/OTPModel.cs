/*
 * Pairs an OTP code string with its generation time; nothing enforces a UTC DateTimeKind.
 */
using System;

namespace MelsaLix.Models
{
    public class OTPModel
    {
        public String OTPCode { get; set; }
        public DateTime UTCGenerate { get; set; }
    }
}

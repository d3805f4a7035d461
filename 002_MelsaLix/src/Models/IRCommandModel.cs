/*
 * Holds four integer fields of one IR command, with no checks on their ranges.
 */
namespace MelsaLix.Models
{
    public class IRCommandModel
    {
        public int F_Mode { get; set; }
        public int F_FunctionID { get; set; }
        public int F_Repeat { get; set; }
        public int F_Delay { get; set; }
    }
}

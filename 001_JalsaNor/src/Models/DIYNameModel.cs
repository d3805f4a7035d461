/*
 * Holds a name with two numbers, Page and Index.
 */
using MelsaLix.Models.DbModel;

namespace JalsaNor.Models
{
    internal class DIYNameModel
    {
        public string Name { get; set; }

        public int Page { get; set; }

        public int Index { get; set; }
    }
}

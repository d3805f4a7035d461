/*
 * Data holder for a user's profile details, with the birth date kept as text and the picture as
 * raw bytes.
 */
namespace JalsaNor.Models
{
   public class ProfileModel
    {
        public string F_LastName { get; set; }
        public string F_FirstName { get; set; }
        public string F_Email { get; set; }
        public string F_BirthDate { get; set; }
        public byte[] F_Image { get; set; }
        public int F_cityID { get; set; }

    }
}

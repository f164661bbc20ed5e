/*
 * Full teacher details add the user id, owner and certifications, and a content page address made
 * from the medium folder and the id.
 */
using MiteMex.Mobile.Utils;

namespace MiteMex.Mobile.Models
{
    public class TeacherDetail : Teacher
    {
        public string UserId { get; set; }
        public string Owner { get; set; }
        public Certifications Certifications { get; set; }

        public string ContentUrl => string.Format(Constants.TEACHER_CONTENT_URL_TEMPLATE, Constants.MEDIUM_IMAGES_FOLDER, this.Id);
    }
}

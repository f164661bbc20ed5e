/*
 * A teacher as the API lists it; both picture addresses fill the same template with the id, using
 * the small folder for the thumbnail and the medium folder for the image.
 */
using MiteMex.Mobile.Utils;

namespace MiteMex.Mobile.Models
{
    public class Teacher
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Address MainLocation { get; set; }

        public string Thumb => string.Format(Constants.TEACHER_IMAGE_URL_TEMPLATE, Constants.SMALL_IMAGES_FOLDER, this.Id);
        public string Image => string.Format(Constants.TEACHER_IMAGE_URL_TEMPLATE, Constants.MEDIUM_IMAGES_FOLDER, this.Id);
    }
}

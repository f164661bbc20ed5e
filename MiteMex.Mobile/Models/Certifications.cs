/*
 * Three yes/no certifications of a teacher, carried by TeacherDetail.
 */
namespace MiteMex.Mobile.Models
{
    public class Certifications
    {
        public bool GeneralSkills { get; set; }
        public bool TeacherTraining { get; set; }
        public bool SisterStudio { get; set; }
    }
}

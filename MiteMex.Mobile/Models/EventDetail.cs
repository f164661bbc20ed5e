/*
 * Full event details: everything in Event plus owner, venue and teachers, and the address of the
 * event's content page.
 */
using System.Collections.Generic;
using MiteMex.Mobile.Utils;

namespace MiteMex.Mobile.Models
{
    public class EventDetail : Event
    {
        public string Owner { get; set; }
        /// <summary>
        /// The venue's name.
        /// </summary>
        public string Location { get; set; }
        public List<Teacher> Teachers { get; set; }

        /// <summary>
        /// Like Event.Image, this uses the medium images folder as {0} and the id as {1}, but in
        /// the content template.
        /// </summary>
        public string ContentUrl => string.Format(Constants.EVENT_CONTENT_URL_TEMPLATE, Constants.MEDIUM_IMAGES_FOLDER, this.Id);
    }
}

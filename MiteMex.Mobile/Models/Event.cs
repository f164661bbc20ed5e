/*
 * An event as the API lists it, with an image address built from its id.
 */
using System;
using MiteMex.Mobile.Utils;

namespace MiteMex.Mobile.Models
{
    public class Event
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public Address Address { get; set; }

        /// <summary>
        /// Fills the template with the medium images folder as {0} and the id as {1}.
        /// </summary>
        public string Image => string.Format(Constants.EVENT_IMAGE_URL_TEMPLATE, Constants.MEDIUM_IMAGES_FOLDER, this.Id);
    }
}

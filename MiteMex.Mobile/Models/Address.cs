namespace MiteMex.Mobile.Models
{
    /// <summary>
    /// A place given by the API; either coordinate may be missing.
    /// </summary>
    public class Address
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string FullAddress { get; set; }
    }
}

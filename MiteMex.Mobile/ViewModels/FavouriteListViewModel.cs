/*
 * Reads favourite teachers from JSON stored in preferences on a background thread. It then
 * announces Favourites and HasNoFavourites and clears IsBusy, which starts as true through
 * base(true). A missing key gives an empty list.
 */
using MiteMex.Mobile.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Threading.Tasks;
namespace MiteMex.Mobile.ViewModels
{
    public class FavouriteListViewModel : LogoutViewModel
    {
        /// <summary>
        /// Stays null until the background load has finished, which then raises the changes of
        /// Favourites and HasNoFavourites.
        /// </summary>
        List<Teacher> favourites;
        public FavouriteListViewModel() : base(true)
        {

            Task.Run(() =>
            {
                                favourites = Preferences.ContainsKey("FavouriteTeachersV2") ? JsonConvert.DeserializeObject<List<Teacher>>(Preferences.Get("FavouriteTeachersV2", "[]")) : new List<Teacher>();
                OnPropertyChanged(nameof(Favourites));
                OnPropertyChanged(nameof(HasNoFavourites));
                IsBusy = false;

            });

        }

        /// <summary>
        /// While favourites is still null, null == 0 is false, so this is true only for a loaded,
        /// empty list.
        /// </summary>
        public bool HasNoFavourites => favourites?.Count == 0;

        public List<Teacher> Favourites => favourites;

    }
}

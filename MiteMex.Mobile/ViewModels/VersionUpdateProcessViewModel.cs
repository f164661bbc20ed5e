/*
 * Runs a one-time data migration behind a busy screen, then closes itself. On the first launch of
 * version 1.2.0, favourites stored as a JSON list of teacher ids are replaced by full teacher
 * records. These records are fetched from the API and saved under a new key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiteMex.Mobile.Models;
using MiteMex.Mobile.Utils;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace MiteMex.Mobile.ViewModels
{
    public class VersionUpdateProcessViewModel : BusyBase
    {
        private string busyContent;

        public VersionUpdateProcessViewModel() : base(true)
        {
            Task.Run(async () =>
            {
                if (VersionTracking.IsFirstLaunchForVersion("1.2.0") && Preferences.ContainsKey("FavouriteTeachers"))
                {
                    // Ids whose detail lookup returns null are dropped. The old key is removed
                    // only after every lookup has finished.
                    var ids = JsonConvert.DeserializeObject<List<int>>(Preferences.Get("FavouriteTeachers", "[]"));
                    var newFavourites = new List<Teacher>();
                    foreach (var id in ids)
                    {
                        var data = await ApiHelper.GetTeacherDetailAsync(id);
                        if (data != null)
                        {
                            newFavourites.Add(data);
                        }
                    }
                    
                    Preferences.Remove("FavouriteTeachers");
                    Preferences.Set("FavouriteTeachersV2", JsonConvert.SerializeObject(newFavourites));
                }
                
                IsBusy = false;
                // The busy flag is cleared and the modal popped whether or not a migration ran.
                await App.NavigationService.PopModalAsync();
            });
        }

        public string BusyContent
        {
            get => busyContent;
            set
            {
                busyContent = value;
                OnPropertyChanged(nameof(BusyContent));
            }
        }
    }
}

// Replacement for Telerik UI for Xamarin's ListViewLoadOnDemandCollection (outside UI library, not
// served): a collection that, when the list asks for more, runs the owner's loader off the main
// thread and adds what it returns (nothing when it returns null) on the main thread.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class ListViewLoadOnDemandCollection : ObservableCollection<object>
    {
        private readonly Func<CancellationToken, IEnumerable<object>> action;
        private Task loading = Task.CompletedTask;

        public ListViewLoadOnDemandCollection(Func<CancellationToken, IEnumerable<object>> action)
        {
            this.action = action;
        }

        /// <summary>
        /// Runs the loader once and completes when its items have been added; while a load is
        /// running, returns that load instead of starting another.
        /// </summary>
        public Task LoadMoreAsync()
        {
            lock (action)
            {
                if (loading.IsCompleted)
                {
                    loading = LoadAsync();
                }

                return loading;
            }
        }

        private async Task LoadAsync()
        {
            var items = await Task.Run(() => action(CancellationToken.None)?.ToList()).ConfigureAwait(false);
            if (items != null)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    foreach (var item in items)
                    {
                        Add(item);
                    }
                }).ConfigureAwait(false);
            }
        }
    }
}

/*
 * Adds an IsBusy flag that raises PropertyChanged on every set. The bool constructor sets the
 * starting state, and the parameterless one starts not busy.
 */
using Xamarin.Forms;

namespace MiteMex.Mobile.ViewModels
{
    public class BusyBase : BindableBase
    {
        #region Constructs
        public BusyBase() : this(false)
        { }

        public BusyBase(bool startAsBusy)
        {
            this.isBusy = startAsBusy;
        }
        #endregion
        #region Properties
        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set { isBusy = value; OnPropertyChanged(); }
        }
        #endregion
    }
}

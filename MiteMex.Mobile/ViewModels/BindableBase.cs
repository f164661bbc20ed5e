/*
 * Base for bindable objects: OnPropertyChanged raises PropertyChanged, and CallerMemberName fills
 * in the calling property's name unless a name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MiteMex.Mobile.ViewModels
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = default)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected BindableBase()
        {
        }
    }
}

/*
 * Displays a teacher's image and name by making this StackLayout its own binding context, so its
 * XAML can bind to Image and Name.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherIconView : StackLayout
    {
        private string _image;

        public TeacherIconView(string image, string name)
        {
            InitializeComponent();
            
            // Both values are assigned before BindingContext so the bindings read them when they
            // first evaluate.
            _image = image;
            Name = name;
            
            // Image and Name raise no change notification, so later assignments are not pushed to
            // bound controls.
            BindingContext = this;
        }

        public string Image
        {
            get => _image;
            set { _image = value; }
        }

        public string Name { get; set; }
    }
}

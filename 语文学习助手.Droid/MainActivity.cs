/*
 * Android launcher activity that registers TextToSpeechService with DependencyService, initializes
 * Xamarin.Essentials and Xamarin.Forms, and then loads App.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;
using 语文学习助手.Droid;

[assembly: Dependency(typeof(TextToSpeechService))]

namespace 语文学习助手.Droid
{
    [Activity(Label = "语文学习助手", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Both Init calls run before LoadApplication so that App's pages can use Forms and
            // Essentials.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}

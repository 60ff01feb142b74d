// Stand-in of AndroidX.AppCompat.App.AppCompatActivity: the activity base of Forms apps.
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

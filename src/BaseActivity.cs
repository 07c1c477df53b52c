using Android.Support.V7.App;
using Android.Views;

namespace Mobile.Android
{
    /// <summary>
    /// Base of the app's screens: the toolbar's Up arrow finishes the screen with no result, so Canceled.
    /// </summary>
    public class BaseActivity : AppCompatActivity
    {
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}

// Stand-in for Mono.Android's Android.Views and Android.Widget and for the support library's AppCompat v7:
// only the views and members the app calls, behaving as the screen relies on. Not the platform.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Gone = 8
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    public sealed class MotionEvent
    {
        internal MotionEvent(MotionEventActions action) => Action = action;

        public MotionEventActions Action { get; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class View
    {
        public View(Context context) { }

        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public ViewGroup Parent { get; internal set; }
        /// <summary>
        /// A view without a parent counts as shown here; Android's IsShown is false for a view not
        /// attached to a window.
        /// </summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);
        /// <summary>
        /// Always null here; Android gives the window's token once the view is attached.
        /// </summary>
        public IBinder WindowToken => null;

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        // Stand-in only: a tap. A Touch handler gets Down, then Up, and takes them, as in Xamarin; else a click.
        public void Tap()
        {
            if (Touch == null)
                PerformClick();
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
                Touch?.Invoke(this, new TouchEventArgs(true, new MotionEvent(action)));
        }

        /// <summary>
        /// Always true here without moving focus; Android returns false when the view cannot take
        /// focus.
        /// </summary>
        public bool RequestFocus() => true;

        public T FindViewById<T>(int id) where T : View => Find(id) as T;

        internal virtual View Find(int id) => Id == id ? this : null;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) => Event = e;

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public void AddView(View child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        /// <summary>
        /// Removed children keep this group as Parent here, while Android clears a removed child's
        /// parent.
        /// </summary>
        public void RemoveAllViews() => _children.Clear();

        internal override View Find(int id)
        {
            var found = base.Find(id);
            for (var i = 0; found == null && i < _children.Count; i++)
                found = _children[i].Find(id);
            return found;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    // There is no soft keyboard here, so hiding it does nothing.
    public sealed class InputMethodManager
    {
        internal InputMethodManager() { }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        string _text = "";

        public TextView(Context context) : base(context) { }

        // Reads "" after null is set, as on Android.
        public string Text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public string Hint { get; set; }
        public string Error { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        // Toggles first, then raises Click, as Android does.
        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }

        public class ItemSelectedEventArgs : EventArgs
        {
            internal ItemSelectedEventArgs(int position) => Position = position;

            public int Position { get; }
        }
    }

    // Setting Adapter selects position 0. The layout pass, queued on the main thread, shows the adapter's
    // view for the selected position as the child and raises ItemSelected once per change of position.
    public class Spinner : AdapterView
    {
        BaseAdapter _adapter;
        int _reported = -1;
        bool _layoutQueued;

        public Spinner(Context context) : base(context) { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _reported = -1;
                // Position 0 is chosen even for an empty adapter here; Android selects
                // INVALID_POSITION, -1, when the adapter has no items.
                SetSelection(0);
            }
        }

        public int SelectedItemPosition { get; private set; }
        public View SelectedView => ChildCount > 0 ? GetChildAt(0) : null;

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            if (_layoutQueued)
                return;
            _layoutQueued = true;
            Looper.MainLooper.Post(_ => Layout(), null);
        }

        void Layout()
        {
            _layoutQueued = false;
            var view = _adapter.GetView(SelectedItemPosition, SelectedView, this);
            RemoveAllViews();
            AddView(view);
            if (_reported != SelectedItemPosition)
            {
                _reported = SelectedItemPosition;
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(SelectedItemPosition));
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        internal Action Navigation;

        public Toolbar(Context context) : base(context) { }

        public string Title { get; set; }

        // Stand-in only: a tap on the navigation (Up) button, where the action bar shows one.
        public void PerformNavigationClick() => Navigation?.Invoke();
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar) => SupportActionBar = new ActionBar(this, toolbar);
    }

    public class ActionBar
    {
        readonly Activity _activity;
        readonly Toolbar _toolbar;

        internal ActionBar(Activity activity, Toolbar toolbar)
        {
            _activity = activity;
            _toolbar = toolbar;
        }

        /// <summary>
        /// Does nothing here; Android shows or hides the home icon.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }

        // The Up button reaches the activity as the Home menu item.
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) =>
            _toolbar.Navigation = showHomeAsUp ? () => _activity.OnOptionsItemSelected(new HomeItem()) : (Action)null;

        public void SetTitle(int resId) => _toolbar.Title = _activity.GetString(resId);

        sealed class HomeItem : IMenuItem
        {
            public int ItemId => global::Android.Resource.Id.Home;
        }
    }
}

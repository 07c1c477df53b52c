// Stand-in for Mono.Android's Android.App, .Content, .OS and .Runtime: only what the app calls, doing what
// its screen relies on, plus Instrumentation, the host's part that Android's system does. Not the platform.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : Context
    {
        const string AndroidNs = "{http://schemas.android.com/apk/res/android}";
        View _content;

        public Intent Intent { get; set; }

        // Stand-in only, for the host: what SetResult gave (Canceled until then) and whether Finish ran.
        public Result ResultCode { get; private set; }
        public Intent ResultData { get; private set; }
        public bool IsFinishing { get; private set; }
        /// <summary>
        /// Always null here; on Android it is the view that has focus, if any.
        /// </summary>
        public View CurrentFocus => null;

        /// <summary>
        /// The lifecycle bases are empty here, so a subclass may skip calling them; Android throws
        /// SuperNotCalledException when an override of these skips the base call.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public void SetContentView(int layoutResID) => _content = Inflate(Xml("layout", Name("Layout", layoutResID)).Root);

        public T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);

        public void RunOnUiThread(Action action)
        {
            if (SynchronizationContext.Current == Looper.MainLooper)
                action();
            else
                Looper.MainLooper.Post(_ => action(), null);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        /// <summary>
        /// Only raises the flag here; on Android the activity then goes through pause, stop and
        /// destroy, and its result reaches the caller.
        /// </summary>
        public void Finish() => IsFinishing = true;

        // A layout element's name is its widget class; android:id names a Resource.Id; text and hint may be a @string.
        View Inflate(XElement element)
        {
            var name = string.Join(".", element.Name.LocalName.Split('.').Select(p => char.ToUpper(p[0]) + p.Substring(1)));
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType(name.Contains('.') ? name : "Android.Widget." + name, true), this);
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
                view.Id = Id("Id", id.Substring(id.IndexOf('/') + 1));
            if (view is TextView text)
            {
                text.Text = Value((string)element.Attribute(AndroidNs + "text"));
                text.Hint = Value((string)element.Attribute(AndroidNs + "hint"));
            }
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Inflate(child));
            return view;
        }

        string Value(string text) => text != null && text.StartsWith("@string/") ? GetString(Id("String", text.Substring(8))) : text;
    }

    public class Dialog
    {
        // Stand-in only: the dialogs that show now, oldest first, for the host to read and answer.
        public static readonly List<Dialog> Showing = new List<Dialog>();

        public Dialog(Context context) { }

        public void Show()
        {
            if (!Showing.Contains(this))
                Showing.Add(this);
        }

        public void Dismiss() => Showing.Remove(this);
    }

    public class AlertDialog : Dialog
    {
        string _title, _message, _positiveText;
        EventHandler<DialogClickEventArgs> _positive;

        protected AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) => _message = message;

        // Stand-in only: a tap on the positive (OK) button, which closes the dialog.
        public virtual void ClickPositive()
        {
            Dismiss();
            _positive?.Invoke(this, new DialogClickEventArgs(-1));
        }

        public override string ToString() => $"{GetType().Name} {_title} | {_message} | {_positiveText}";

        public class Builder
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) => _dialog = new AlertDialog(context);

            public Builder SetTitle(string title) => Set(() => _dialog._title = title);
            public Builder SetMessage(string message) => Set(() => _dialog._message = message);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Set(() => (_dialog._positiveText, _dialog._positive) = (text, handler));

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            Builder Set(Action set)
            {
                set();
                return this;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> _callBack;
        DateTime _date;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : this(context, 0, callBack, year, monthOfYear, dayOfMonth) { }

        /// <summary>
        /// The theme argument is ignored here, while Android applies it to the dialog.
        /// </summary>
        public DatePickerDialog(Context context, int theme, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base(context)
        {
            _callBack = callBack;
            UpdateDate(year, monthOfYear, dayOfMonth);
        }

        public void UpdateDate(int year, int month, int dayOfMonth) => _date = new DateTime(year, month + 1, dayOfMonth);

        public override void ClickPositive()
        {
            Dismiss();
            _callBack?.Invoke(this, new DateSetEventArgs(_date.Year, _date.Month - 1, _date.Day));
        }

        public override string ToString() => $"DatePickerDialog {_date:yyyy-MM-dd}";

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) => Date = new DateTime(year, monthOfYear + 1, dayOfMonth);

            public DateTime Date { get; }
        }
    }

    /// <summary>
    /// The host's part, as Android's test Instrumentation names it: starts an activity from an
    /// Intent, pauses and resumes it, and runs the main thread's queue until it is idle.
    /// </summary>
    public class Instrumentation
    {
        public Activity StartActivitySync(Intent intent)
        {
            SynchronizationContext.SetSynchronizationContext(Looper.MainLooper);
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            WaitForIdleSync();
            return activity;
        }

        public void CallActivityOnPause(Activity activity) => activity.OnPause();

        public void CallActivityOnResume(Activity activity) => activity.OnResume();

        // Runs the queue until it is empty and no ProgressDialog shows.
        public void WaitForIdleSync() => Looper.MainLooper.Loop();
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public const string InputMethodService = "input_method";
        Type _designer;

        // The app's Resource class, which its [assembly: ResourceDesigner] names.
        Type Designer => _designer ??= GetType().Assembly.GetType(GetType().Assembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName, true);

        /// <summary>
        /// An unknown id fails here with InvalidOperationException from First, where Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int resId) => Xml("values", "strings").Root.Elements("string").First(e => (string)e.Attribute("name") == Name("String", resId)).Value;

        /// <summary>
        /// Here a new InputMethodManager comes back on each call and every other service name gives
        /// null, while Android serves many system services.
        /// </summary>
        public object GetSystemService(string name) => name == InputMethodService ? new InputMethodManager() : null;

        // The app's Resources/FOLDER/NAME.xml, embedded under that path.
        internal XDocument Xml(string folder, string name)
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream(folder + "/" + name + ".xml"))
                return XDocument.Load(stream);
        }

        internal string Name(string kind, int id) => Designer.GetNestedType(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        internal int Id(string kind, string name) => (int)Designer.GetNestedType(kind).GetField(name).GetValue(null);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { }
    }

    public class Intent
    {
        public Intent() { }

        /// <summary>
        /// The context is ignored here, unlike Android, which takes the component's package name
        /// from it.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = type;

        internal Type Component { get; }
        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public string GetStringExtra(string name) => Extras.Get(name) as string;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name) is bool value ? value : defaultValue;

        Intent Put(string name, object value)
        {
            Extras.Values[name] = value;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public object Get(string key) => Values.TryGetValue(key, out var value) ? value : null;
        public ICollection<string> KeySet() => Values.Keys;
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at P, API level 28, here; on Android it is the running device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public enum BuildVersionCodes
    {
        N = 24,
        P = 28
    }

    public interface IBinder { }

    // The main thread's message queue; it is the SynchronizationContext that awaits resume on.
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public static Looper MainLooper { get; } = new Looper();

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        internal void Loop()
        {
            while (_queue.TryTake(out var message) || Dialog.Showing.Any(d => d is ProgressDialog) && _queue.TryTake(out message, 60000))
                message.Callback(message.State);
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

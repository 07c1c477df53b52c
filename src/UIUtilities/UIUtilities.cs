/*
 * Small screen helpers: ProgressView shows a progress dialog when made and dismisses it on
 * Dispose, so a using block keeps it up for the awaited work inside; MessageAlert shows an OK-only
 * alert; HideSoftKeyboard hides the keyboard of the focused window; and t looks up the string
 * resource named like a Localize key.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using Mobile.Util.Common.Localization;

namespace Mobile.Android.UIUtilities
{
    public class ProgressView : IDisposable
    {
        readonly ProgressDialog _dialog;

        public ProgressView(Context context, string message)
        {
            _dialog = new ProgressDialog(context);
            _dialog.SetMessage(message);
            _dialog.Show();
        }

        public void Dispose() => _dialog.Dismiss();
    }

    public static class MessageAlert
    {
        /// <summary>
        /// Resolves the title resource to text and defers to the string overload.
        /// </summary>
        public static void ShowAlertOKForErrorCode(Activity activity, int titleId, List<string> messages) =>
            ShowAlertOKForErrorCode(activity, activity.GetString(titleId), messages);

        /// <summary>
        /// An alert with the title, the messages one a line, and one OK button that closes it.
        /// </summary>
        public static void ShowAlertOKForErrorCode(Activity activity, string title, List<string> messages) =>
            new AlertDialog.Builder(activity)
                .SetTitle(title)
                .SetMessage(string.Join("\n", messages ?? new List<string>()))
                .SetPositiveButton(activity.GetString(Resource.String.button_ok), (sender, e) => { })
                .Show();
    }

    public static class UIHelper
    {
        public static void HideSoftKeyboard(Activity activity)
        {
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            // With no focused view, the token passed is null.
            inputMethodManager.HideSoftInputFromWindow(activity.CurrentFocus?.WindowToken, HideSoftInputFlags.None);
        }
    }

    public static class LocalizeExtensions
    {
        // The string resource named after the key.
        public static string t(this Localize key, Context context) =>
            context.GetString((int)typeof(Resource.String).GetField(key.ToString()).GetValue(null));
    }
}

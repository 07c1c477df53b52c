// The start: does the Android host's part for AddInsuranceActivity. It launches the screen from an
// Intent as the app's callers do, then takes a user's taps from stdin and prints the screen after each.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Mobile.Android;

// Mode add needs two arguments and every other mode three, so with no arguments, or "update 7"
// alone, the usage goes to stderr and the exit code is 2.
if (args.Length < (args.FirstOrDefault() == "add" ? 2 : 3))
{
    Console.Error.WriteLine("usage: add PATIENT_ID | update PATIENT_ID INSURANCE_JSON | payment PATIENT_ID VISIT_JSON");
    return 2;
}
var intent = new Intent(null, typeof(AddInsuranceActivity));
intent.PutExtra(ApplicationSession.EXTRA_PATIENT_ID_ENCRYPTED, args[1]);
// A first word other than update or payment, such as add, sets only the patient id extra.
if (args[0] == "update")
{
    intent.PutExtra(ApplicationSession.EXTRA_UPDATE_INSURANCE, true);
    intent.PutExtra(ApplicationSession.EXTRA_PATIENT_INSURANCE, args[2]);
}
else if (args[0] == "payment")
{
    intent.PutExtra(ApplicationSession.EXTRA_PAYMENT_SCREEN_ADD_INSURANCE, true);
    intent.PutExtra(ApplicationSession.EXTRA_PATIENT_VISIT, args[2]);
}

var host = new Instrumentation();
var screen = host.StartActivitySync(intent);
// Turns a Resource.Id field name into its number; an unknown name makes GetField return null and
// the call throws, which the loop reports as "can't".
T Find<T>(string id) where T : View => screen.FindViewById<T>((int)typeof(Resource.Id).GetField(id).GetValue(null));
Print();
string line;
while (!screen.IsFinishing && (line = Console.ReadLine()) != null && line != "quit")
{
    // At most three parts, so typed text keeps its spaces: "type X A B" sets X to "A B".
    var words = line.Split(' ', 3);
    try
    {
        switch (words[0])
        {
            case "select": Find<Spinner>("spinnerSelectInsurance").SetSelection(int.Parse(words[1])); break;
            case "type": Find<TextView>(words[1]).Text = words.Length > 2 ? words[2] : ""; break;
            case "tap": Find<View>(words[1]).Tap(); break;
            case "date":
                var date = DateTime.Parse(words[1]);
                var picker = Dialog.Showing.OfType<DatePickerDialog>().Last();
                // DatePickerDialog months count from 0, so March, month 3, is passed as 2.
                picker.UpdateDate(date.Year, date.Month - 1, date.Day);
                picker.ClickPositive();
                break;
            case "ok": Dialog.Showing.OfType<AlertDialog>().Last(d => d is not ProgressDialog).ClickPositive(); break;
            case "up": Find<Toolbar>("toolbar").PerformNavigationClick(); break;
            case "pause":
                host.CallActivityOnPause(screen);
                // Pause is followed at once by resume, so both lifecycle handlers run in a row.
                host.CallActivityOnResume(screen);
                break;
            // An unknown command skips the idle wait and the reprint.
            default: Console.WriteLine("see README"); continue;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine($"can't: {ex.Message}");
        continue;
    }
    // Runs queued main-thread work, such as spinner layouts and resumed awaits, before printing,
    // so the output shows each command's finished effect.
    host.WaitForIdleSync();
    Print();
}
if (screen.IsFinishing)
{
    Console.WriteLine($"result: {screen.ResultCode}");
    // With no ResultData, only the result code prints.
    foreach (var key in screen.ResultData?.Extras.KeySet() ?? Array.Empty<string>())
        Console.WriteLine($"  {key} = {screen.ResultData.Extras.Get(key)}");
}
return 0;

void Print()
{
    Console.WriteLine($"== {Find<Toolbar>("toolbar").Title}");
    // Every Resource.Id field is tried; ids absent from the layout give null and match neither
    // branch.
    foreach (var id in typeof(Resource.Id).GetFields().Select(f => f.Name))
    {
        var view = Find<View>(id);
        // Lists each item as its index and text, marks the selection with ">", and appends the
        // selected view's error.
        if (view is Spinner spinner && spinner.Adapter != null && view.IsShown)
            Console.WriteLine($"  {id}: " + string.Join(" | ", Enumerable.Range(0, spinner.Adapter.Count).Select(i =>
                (i == spinner.SelectedItemPosition ? ">" : "") + $"{i} {((TextView)spinner.Adapter.GetView(i, null, spinner)).Text}")) + Error(spinner.SelectedView));
        else if (view is TextView text && view.IsShown)
            Console.WriteLine($"  {id}: {(view is CompoundButton box ? (box.Checked ? "[x] " : "[ ] ") : "")}\"{text.Text}\"" +
                (text.Hint != null ? $" (hint: {text.Hint})" : "") + Error(text));
    }
    foreach (var dialog in Dialog.Showing)
        Console.WriteLine($"  dialog: {dialog}");
}

static string Error(View view) => (view as TextView)?.Error is string error ? $" !! {error}" : "";

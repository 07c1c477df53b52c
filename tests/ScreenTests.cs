/*
 * Drives the add-insurance screen end to end. Each test starts the registration server on a free
 * port, launches the activity through instrumentation with intent extras for add, update or
 * payment mode, and acts on its views. It then checks the result extras, the shown dialogs and the
 * lines the server printed to the captured console. The console, MOBILE_API_URL and the shared
 * dialog list are process-wide, which is why tests run one at a time and the constructor resets
 * all three.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Microsoft.AspNetCore.Builder;
using Mobile.Android;
using Mobile.BLL.Common;
using Xunit;
using Id = Mobile.Android.Resource.Id;
using Strings = Mobile.Android.Resource.String;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The screen, launched through the stand-in, against the backend replacement, whose printed lines tell what it stored.
public sealed class ScreenTests : IDisposable
{
    /// <summary>
    /// Receives everything the server writes with Console.WriteLine, such as its "stored ..." and
    /// "visit ... uses ..." lines, once the constructor redirects the console here.
    /// </summary>
    readonly StringWriter _server = new StringWriter();
    readonly WebApplication _app;
    readonly Instrumentation _host = new Instrumentation();
    Activity _screen;

    public ScreenTests()
    {
        Console.SetOut(_server);
        Dialog.Showing.Clear();
        // Port 0 lets the server take a free port, and the bound address then goes into
        // MOBILE_API_URL, the variable the server's own Main reads. Start reads data.json again,
        // so each test gets a server holding only that file's content.
        _app = RegistrationServer.Program.Start("http://127.0.0.1:0/");
        Environment.SetEnvironmentVariable("MOBILE_API_URL", _app.Urls.First());
    }

    /// <summary>
    /// The stored insurance lives only in this server instance, so stopping it per test keeps one
    /// test's entries from reaching the next.
    /// </summary>
    public void Dispose() => _app.StopAsync().Wait();

    void Launch(string mode = "add", string json = null)
    {
        var intent = new Intent(null, typeof(AddInsuranceActivity));
        intent.PutExtra(ApplicationSession.EXTRA_PATIENT_ID_ENCRYPTED, "P1");
        intent.PutExtra(ApplicationSession.EXTRA_UPDATE_INSURANCE, mode == "update");
        // Update mode passes json as the patient insurance to edit; add and payment pass it as the
        // visit, and add passes null.
        intent.PutExtra(mode == "update" ? ApplicationSession.EXTRA_PATIENT_INSURANCE : ApplicationSession.EXTRA_PATIENT_VISIT, json);
        intent.PutExtra(ApplicationSession.EXTRA_PAYMENT_SCREEN_ADD_INSURANCE, mode == "payment");
        _screen = _host.StartActivitySync(intent);
    }

    TextView Field(int id) => _screen.FindViewById<TextView>(id);
    Spinner Insurers => _screen.FindViewById<Spinner>(Id.spinnerSelectInsurance);
    /// <summary>
    /// ToString turns boolean extras into "True" or "False", and an absent key gives null.
    /// </summary>
    string Extra(string key) => _screen.ResultData.Extras.Get(key)?.ToString();

    void Do(Action action)
    {
        action();
        // Waits for the main thread to go idle so the assertions see what the action triggered.
        _host.WaitForIdleSync();
    }

    void Select(int position) => Do(() => Insurers.SetSelection(position));
    void Tap(int id) => Do(() => _screen.FindViewById<View>(id).Tap());

    void AddNorthwind()
    {
        // Position 0 is the placeholder, as the validation test shows; position 1 is insurer NW,
        // for which filling only the subscriber ID is enough to be accepted.
        Select(1);
        Field(Id.txtEnterSubscriberId).Text = "NW-7";
        Tap(Id.btnUpdateOrUseInsurance);
    }

    [Fact]
    public void Opens_with_the_servers_labels_and_insurers_and_the_rows_the_insurer_requires()
    {
        Launch();
        Assert.Equal(_screen.GetString(Strings.title_add_insurance), _screen.FindViewById<Toolbar>(Id.toolbar).Title);
        Assert.Equal(_screen.GetString(Strings.ButtonAddInsurance), Field(Id.btnUpdateOrUseInsurance).Text);
        Assert.Equal("Member ID", Field(Id.tvlblSubscriberId).Text);
        Assert.Equal(4, Insurers.Adapter.Count);
        Assert.False(Field(Id.txtEnterSubscriberDob).IsShown);
        // The insurer at position 2 requires a date of birth, so that row shows only after it is
        // selected.
        Select(2);
        Assert.True(Field(Id.txtEnterSubscriberDob).IsShown);
    }

    [Fact]
    public void Adds_insurance()
    {
        Launch();
        AddNorthwind();
        Assert.Contains("\"InsuranceId\":\"NW\"", Extra(ApplicationSession.EXTRA_ADD_INSURANCE));
        // The server names new entries PI{count+1}, so PI2 means data.json held one saved entry
        // when this one was stored.
        Assert.Contains("PatientId = P1, PatientInsuranceId = PI2, InsuranceId = NW, SubscriberId = NW-7", _server.ToString());
    }

    [Fact]
    public void Updates_insurance()
    {
        Launch("update", "{\"PatientInsuranceId\":\"PI1\",\"InsuranceId\":\"NW\",\"SubscriberId\":\"NW-2\"}");
        Assert.Equal("NW-2", Field(Id.txtEnterSubscriberId).Text);
        // The PUT succeeds only because PI1 already exists for P1 in data.json; the server keeps
        // that id and replaces the entry.
        Tap(Id.btnUpdateOrUseInsurance);
        Assert.Equal("True", Extra(ApplicationSession.EXTRA_UPDATE_INSURANCE));
        Assert.Contains("PatientInsuranceId = PI1, InsuranceId = NW, SubscriberId = NW-2", _server.ToString());
    }

    [Fact]
    public void Uses_insurance_for_a_visit()
    {
        Launch("payment", "{\"PatientVisit\":{\"PatientVisitIdEncrypted\":\"V100\"}}");
        AddNorthwind();
        // PI2 shows the visit's new insurance was also stored, which the server does only when the
        // request carries no saved id and asks to save for future visits.
        Assert.Contains("\"PatientInsuranceId\":\"PI2\"", Extra(ApplicationSession.EXTRA_PATIENT_RETAIL_INSURANCE));
        Assert.Equal("True", Extra(ApplicationSession.EXTRA_PATIENT_INSURANCE_COPAY_EXISTS));
        // The copay is the one the server returns from the chosen insurer's entry.
        Assert.Equal(20m, decimal.Parse(Extra(ApplicationSession.EXTRA_PATIENT_INSURANCE_COPAY)));
    }

    [Fact]
    public void Picks_the_date_of_birth_and_marks_one_in_the_future()
    {
        Launch();
        Select(2);
        foreach (var date in new[] { new DateTime(1980, 3, 4), DateTime.Today.AddDays(1) })
        {
            Tap(Id.txtEnterSubscriberDob);
            var picker = Assert.IsType<DatePickerDialog>(Assert.Single(Dialog.Showing));
            // DatePicker months are zero-based, so March is passed as 2.
            picker.UpdateDate(date.Year, date.Month - 1, date.Day);
            Do(picker.ClickPositive);
            Assert.Equal($"{date:d}", Field(Id.txtEnterSubscriberDob).Text);
            // Only the future date, tomorrow, should leave an error on the field.
            Assert.Equal(date > DateTime.Today, Field(Id.txtEnterSubscriberDob).Error != null);
        }
    }

    [Fact]
    public void Up_leaves_with_Canceled()
    {
        Launch();
        _screen.FindViewById<Toolbar>(Id.toolbar).PerformNavigationClick();
        Assert.True(_screen.IsFinishing && _screen.ResultCode == Result.Canceled);
    }

    [Fact]
    public void After_a_pause_one_tap_opens_one_picker_and_sends_one_request()
    {
        Launch();
        _host.CallActivityOnPause(_screen);
        // Pausing and then resuming must not attach handlers twice, which would show two pickers
        // or send two requests.
        Do(() => _host.CallActivityOnResume(_screen));
        Select(2);
        Tap(Id.txtEnterSubscriberDob);
        Assert.Single(Dialog.Showing);
        AddNorthwind();
        // Each store prints one "stored " line, so splitting the output and skipping the text
        // before the first gives one item per request.
        Assert.Single(_server.ToString().Split("stored ").Skip(1));
    }

    [Fact]
    public void Validation_marks_the_placeholder_and_each_required_field_and_sends_nothing()
    {
        Launch();
        Tap(Id.btnUpdateOrUseInsurance);
        // With the placeholder still selected, the error sits on the spinner's selected row view.
        Assert.Equal(_screen.GetString(Strings.error_missing_insurance), ((TextView)Insurers.SelectedView).Error);
        Select(2);
        Tap(Id.btnUpdateOrUseInsurance);
        Assert.All(new[] { Id.txtEnterSubscriberId, Id.txtEnterSubscriberFirstName, Id.txtEnterSubscriberLastName, Id.txtEnterSubscriberDob },
            id => Assert.NotNull(Field(id).Error));
        Assert.False(_screen.IsFinishing);
        // No "stored" line in the output means the server stored nothing.
        Assert.DoesNotContain("stored", _server.ToString());
    }

    [Fact]
    public void PatientRegistration_refuses_blank_unparseable_future_and_too_young_dates()
    {
        var check = PatientRegistration.Instance;
        Assert.All(new[] { " ", "4th of March", $"{DateTime.Today.AddDays(1):d}", $"{DateTime.Today.AddYears(-17):d}" },
            dob => Assert.NotNull(check.ValidateDOB(dob, 18)));
        // A date exactly 18 years ago is accepted, so the minimum age is inclusive.
        Assert.Null(check.ValidateDOB($"{DateTime.Today.AddYears(-18):d}", 18));
        Assert.NotNull(check.ValidateFirstName(" "));
    }

    [Fact]
    public void A_refused_request_or_an_unreachable_server_shows_the_error_alert_and_returns_nothing()
    {
        // PI9 is not saved for P1, so the server's PUT refuses with this message.
        Launch("update", "{\"PatientInsuranceId\":\"PI9\",\"InsuranceId\":\"NW\",\"SubscriberId\":\"X\"}");
        Tap(Id.btnUpdateOrUseInsurance);
        Assert.Contains("Unknown patient insurance 'PI9'", Assert.Single(Dialog.Showing).ToString());
        Assert.False(_screen.IsFinishing);
        // Nothing is expected to answer on port 1, so the next launch cannot load the insurer
        // list; the next test's constructor sets the variable again.
        Environment.SetEnvironmentVariable("MOBILE_API_URL", "http://127.0.0.1:1/");
        Dialog.Showing.Clear();
        Launch();
        Assert.StartsWith("AlertDialog " + _screen.GetString(Strings.title_error), Assert.Single(Dialog.Showing).ToString());
        // No adapter is set when the insurer list never arrived.
        Assert.Null(Insurers.Adapter);
    }
}

/*
 * Runs a screen that adds or updates a patient's insurance, or applies an insurance to a visit
 * from the payment flow. OnCreate reads the launch extras and sets the title. Each OnResume
 * reloads the insurance catalog and field labels, and SetupFields then binds the views, the
 * spinner and the button. Choosing a spinner item shows or hides the optional inputs for that
 * insurance. The button validates the inputs, calls the matching Registration service and returns
 * the result through SetResult before Finish, or shows an alert if the call fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Content;

using Mobile.DOL.Common;
using Mobile.BLL.Common;
using Mobile.SAL.Common.DataTransferObjects.Response;
using Mobile.Android.UIUtilities;
using Mobile.Util.Common.Logging;
using Mobile.BLL.Common.BusinessObjects;
using Newtonsoft.Json;
using Mobile.Android.Adapters;

using Mobile.Util.Common.Localization;

namespace Mobile.Android
{
    [Activity(Theme = "@style/DORVINIXTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddInsuranceActivity : BaseActivity
    {
        /// <summary>
        /// Id given to the placeholder row that SetupFields inserts at position 0 of the insurance
        /// list. ValidateInputFields rejects a selection whose id is null or whitespace.
        /// </summary>
        const string INVALID_INSURANCE_ID = "";
        /// <summary>
        /// Date the picker opens on. It starts as today, is replaced by the stored DOB in update
        /// mode, and then tracks the last picked date.
        /// </summary>
        private DateTime _dobCurrent;
        /// <summary>
        /// DOB that is sent to the services. ShowOrHideFields nulls it when the selected insurance
        /// doesn't require a DOB, so a stale date isn't submitted for a hidden field.
        /// </summary>
        private DateTime? _subscriberDOB;

        /// <summary>
        /// Update mode, read from the launch intent. It picks the title and button text and allows
        /// the existing insurance to be preselected.
        /// </summary>
        public bool _updateInsurance = false;
        string _patientIdEncrypted;
        public Visit _visit;
        /// <summary>
        /// Payment-flow mode. When true, the button calls UseSavedOrNewInsurance against _visit and
        /// the save-for-future-visits checkbox is shown. Otherwise it calls OnAddInsuranceClicked.
        /// </summary>
        public bool _paymentScreenAddInsurance;
        /// <summary>
        /// Existing insurance deserialized from the intent, or null. OnAddInsuranceClicked uses its
        /// presence, not _updateInsurance, to choose update over add.
        /// </summary>
        private PatientRetailInsuranceInfo _updatePatientInsuranceInfo;
        /// <summary>
        /// Insurance catalog from the service, with the placeholder at index 0. Spinner positions
        /// index it directly.
        /// </summary>
        private List<RetailInsuranceInfo> _insuranceList;
        private RetailInsuranceInfo _selectedInsurance;
        private string _insuranceId;
        private bool _saveForFutureVisits = true;

        /// <summary>
        /// Labels supplied by the service. A null label leaves the layout's own label and hint in
        /// place.
        /// </summary>
        private string _insuranceNameLabel;
        private string _subscriberIdLabel;
        private string _subscriberFirstNameLabel;
        private string _subscriberLastNameLabel;
        private string _subscriberDobLabel;
        /// <summary>
        /// Server default for the checkbox. It is reapplied whenever the selected insurance changes
        /// in payment mode.
        /// </summary>
        private bool _insuranceSaveForFutureVisitsDefaultValue = true;

        Spinner _spinnerSelectInsurance;
        EditText _txtEnterInsuranceName, _txtEnterSubscriberId, _txtEnterSubscriberFirstName, _txtEnterSubscriberLastName, _txtEnterSubscriberDob;
        TextView _tvlblInsuranceName, _tvlblSubscriberId, _tvlblSubscriberFirstName, _tvlblSubscriberLastName, _tvlblSubscriberDob;
        CheckBox _chkSaveForFutureVisits;
        LinearLayout _llInsuranceName, _llSubscriberId, _llSubscriberFirstName, _llSubscriberLastName, _llSubscriberDob, _llSaveForFutureVisits;

       /// <summary>
       /// Extras are read before SetContentView. View lookups and field setup wait until
       /// GetInsuranceInfo has loaded labels and the catalog.
       /// </summary>
       protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _patientIdEncrypted = Intent.GetStringExtra(ApplicationSession.EXTRA_PATIENT_ID_ENCRYPTED);
            _updateInsurance = Intent.GetBooleanExtra(ApplicationSession.EXTRA_UPDATE_INSURANCE, false);
            var patientInsurance = Intent.GetStringExtra(ApplicationSession.EXTRA_PATIENT_INSURANCE);
            // Both JSON extras are optional. A missing or blank extra leaves the field null
            // instead of failing deserialization.
            _updatePatientInsuranceInfo = !string.IsNullOrWhiteSpace(patientInsurance) ? JsonConvert.DeserializeObject<PatientRetailInsuranceInfo>(patientInsurance) : null;
            _paymentScreenAddInsurance = Intent.GetBooleanExtra(ApplicationSession.EXTRA_PAYMENT_SCREEN_ADD_INSURANCE, false);
            var visit = Intent.GetStringExtra(ApplicationSession.EXTRA_PATIENT_VISIT);
            _visit = !string.IsNullOrWhiteSpace(visit) ? JsonConvert.DeserializeObject<Visit>(visit) : null;

            SetContentView(Resource.Layout.activity_add_insurance);
            global::Android.Support.V7.Widget.Toolbar toolbar = FindViewById<global::Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // Default picker date is today, until an existing DOB replaces it in SetupFields.
            _dobCurrent = DateTime.Today;

            if (!_updateInsurance)
            { SupportActionBar.SetTitle(Resource.String.title_add_insurance); }
            else
            { SupportActionBar.SetTitle(Resource.String.title_update_insurance); }
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                // The catalog reloads on every resume, so SetupFields can run many times for one
                // activity instance.
                RunOnUiThread(async () => { await GetInsuranceInfo(); });
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Resume add insurance view failed");
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
		
		protected override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// Fetches catalog data and labels while a progress view is shown. The using block disposes
        /// the progress view once the await completes, before the result is examined. On success
        /// the data is stored and SetupFields builds the form; otherwise the service messages are
        /// shown in an alert.
        /// </summary>
        async Task GetInsuranceInfo()
        {
            Registration reg = new Registration();
            GetInsuranceInfoResponse response;

            using (new UIUtilities.ProgressView(this, Localize.AlertTitleGettingInsuranceInfo.t(this)))
            {
                response = await reg.GetInsuranceInfo();
            }
            if (response.Successful)
            {
                Logger.Instance.Debug("Got the insurance info");
                _insuranceList = response.RetailInsuranceInfo;
                _insuranceNameLabel = response.InsuranceNameLabel;
                _subscriberIdLabel = response.SubscriberIdLabel;
                _subscriberFirstNameLabel = response.SubscriberFirstNameLabel;
                _subscriberLastNameLabel = response.SubscriberLastNameLabel;
                _subscriberDobLabel = response.SubscriberDOBLabel;
                _insuranceSaveForFutureVisitsDefaultValue = response.InsuranceSaveForFutureVisitsDefaultValue;
                SetupFields();
            }
            else
            { 
                MessageAlert.ShowAlertOKForErrorCode(this, Resource.String.title_error, response.Messages);
            }
        }

        /// <summary>
        /// Binds every view, applies the service labels, hides the optional inputs, fills the
        /// spinner and wires the handlers. Each handler is removed before it is added, so repeated
        /// calls from OnResume don't attach it twice. Any exception is logged, and the form is then
        /// left partly set up.
        /// </summary>
        void SetupFields()
        { 
            try
            { 
            _llInsuranceName = FindViewById<LinearLayout>(Resource.Id.llInsuranceName);
            _llSubscriberId = FindViewById<LinearLayout>(Resource.Id.llSubscriberId);
            _llSubscriberFirstName = FindViewById<LinearLayout>(Resource.Id.llSubscriberFirstName);
            _llSubscriberLastName = FindViewById<LinearLayout>(Resource.Id.llSubscriberLastName);
            _llSubscriberDob = FindViewById<LinearLayout>(Resource.Id.llSubscriberDob);

            _tvlblInsuranceName= FindViewById<TextView>(Resource.Id.tvlblInsuranceName);
            _txtEnterInsuranceName= FindViewById<EditText>(Resource.Id.txtEnterInsuranceName);
            if (_insuranceNameLabel != null)
            {
                _tvlblInsuranceName.Text = _insuranceNameLabel;
                _txtEnterInsuranceName.Hint = _insuranceNameLabel;
            }
            _tvlblSubscriberId = FindViewById<TextView>(Resource.Id.tvlblSubscriberId);
            _txtEnterSubscriberId= FindViewById<EditText>(Resource.Id.txtEnterSubscriberId);
            if (_subscriberIdLabel != null)
            {
                _tvlblSubscriberId.Text = _subscriberIdLabel;
                _txtEnterSubscriberId.Hint = _subscriberIdLabel;
            }
            _tvlblSubscriberFirstName= FindViewById<TextView>(Resource.Id.tvlblSubscriberFirstName);
            _txtEnterSubscriberFirstName= FindViewById<EditText>(Resource.Id.txtEnterSubscriberFirstName);
            if (_subscriberFirstNameLabel != null)
            {
                _tvlblSubscriberFirstName.Text = _subscriberFirstNameLabel;
                _txtEnterSubscriberFirstName.Hint = _subscriberFirstNameLabel;
            }
            _tvlblSubscriberLastName= FindViewById<TextView>(Resource.Id.tvlblSubscriberLastName);
            _txtEnterSubscriberLastName = FindViewById<EditText>(Resource.Id.txtEnterSubscriberLastName);
            if (_subscriberLastNameLabel != null)
            {
                _tvlblSubscriberLastName.Text = _subscriberLastNameLabel;
                _txtEnterSubscriberLastName.Hint = _subscriberLastNameLabel;
            }
            _tvlblSubscriberDob= FindViewById<TextView>(Resource.Id.tvlblSubscriberDob);
            _txtEnterSubscriberDob = FindViewById<EditText>(Resource.Id.txtEnterSubscriberDob);
            if (_subscriberDobLabel != null)
            {
                _tvlblSubscriberDob.Text = _subscriberDobLabel;
                _txtEnterSubscriberDob.Hint = _subscriberDobLabel;
            }
          
            // All optional rows start hidden except the subscriber id. ShowOrHideFields reveals
            // them according to the selected insurance.
            _llInsuranceName.Visibility = ViewStates.Gone;
            _llSubscriberFirstName.Visibility = ViewStates.Gone;
            _llSubscriberLastName.Visibility = ViewStates.Gone;
            _llSubscriberDob.Visibility = ViewStates.Gone;

            _txtEnterSubscriberDob.Touch -= SubscriberDobTouched;
            _txtEnterSubscriberDob.Touch += SubscriberDobTouched;
            
            if (_insuranceList != null) {
                 // The placeholder sits at position 0, so the adapter's positions match
                 // _insuranceList indices for InsuranceSelected.
                 _insuranceList.Insert(0, new RetailInsuranceInfo { InsuranceId = INVALID_INSURANCE_ID });

                _spinnerSelectInsurance = FindViewById<Spinner>(Resource.Id.spinnerSelectInsurance);
                   _spinnerSelectInsurance.Adapter = new AddInsuranceDropDownListAdapter(this, _insuranceList);
                   _spinnerSelectInsurance.ItemSelected -= InsuranceSelected;
                   _spinnerSelectInsurance.ItemSelected += InsuranceSelected;
                   // In update mode the stored insurance is located by id. For example, if the
                   // stored id matches the entry at index 3, the spinner is set to 3 and the text
                   // fields are filled from the stored values. If no entry matches, FindIndex
                   // returns -1 and nothing is prefilled.
                   if (_updatePatientInsuranceInfo!=null && _updateInsurance) {
                       var indexCurrentInsurance = _insuranceList.FindIndex(p => p.InsuranceId.Equals(_updatePatientInsuranceInfo.InsuranceId));
                       var existingInsurance = indexCurrentInsurance >= 0 ? _insuranceList[indexCurrentInsurance] : null;
                       if (existingInsurance != null) {
                            _spinnerSelectInsurance.SetSelection(indexCurrentInsurance);
                            _insuranceId = existingInsurance.InsuranceId;
                            _txtEnterSubscriberId.Text = _updatePatientInsuranceInfo.SubscriberId;
                            _txtEnterInsuranceName.Text = _updatePatientInsuranceInfo.AlternateInsuranceName;
                            _txtEnterSubscriberFirstName.Text = _updatePatientInsuranceInfo.SubscriberFirstName;
                            _txtEnterSubscriberLastName.Text = _updatePatientInsuranceInfo.SubscriberLastName;
                            if (_updatePatientInsuranceInfo.SubscriberDob != null) {
                             _dobCurrent = _updatePatientInsuranceInfo.SubscriberDob.Value;
                             // Format "d" is the current culture's short date pattern. In en-US a
                             // date of 15 March 1980 becomes 3/15/1980.
                             _txtEnterSubscriberDob.Text = String.Format("{0:d}", _dobCurrent);
                           }
                       }
                   }
                }

            	_llSaveForFutureVisits = FindViewById<LinearLayout>(Resource.Id.llSaveForFutureVisits);
                _chkSaveForFutureVisits = FindViewById<CheckBox>(Resource.Id.chkSaveForFutureVisits);
                // The checkbox and the backing flag are set together, so _saveForFutureVisits
                // matches what is shown even if CheckedChange doesn't fire.
                _chkSaveForFutureVisits.Checked = _insuranceSaveForFutureVisitsDefaultValue;
                _saveForFutureVisits = _insuranceSaveForFutureVisitsDefaultValue;
                _chkSaveForFutureVisits.CheckedChange -= SaveForFutureVisitsToggle;
                _chkSaveForFutureVisits.CheckedChange += SaveForFutureVisitsToggle;

                Button btnAddOrUpdateOrUseInsurance = FindViewById<Button>(Resource.Id.btnUpdateOrUseInsurance);
                // The button text depends only on _updateInsurance. The click handler depends only
                // on _paymentScreenAddInsurance.
                btnAddOrUpdateOrUseInsurance.Text = _updateInsurance ? Localize.ButtonUpdateInsurance.t(this) : Localize.ButtonAddInsurance.t(this);
                if (_paymentScreenAddInsurance)
                {
                    _llSaveForFutureVisits.Visibility = ViewStates.Visible;
                    btnAddOrUpdateOrUseInsurance.Click -= UseInsuranceClicked;
                    btnAddOrUpdateOrUseInsurance.Click += UseInsuranceClicked;
                }
                else
                {
                    _llSaveForFutureVisits.Visibility = ViewStates.Gone;
                    btnAddOrUpdateOrUseInsurance.Click -= AddInsuranceClicked;
                    btnAddOrUpdateOrUseInsurance.Click += AddInsuranceClicked;
                }
            }
            catch(Exception ex) {
                Logger.Instance.Error(ex, "AddInsuranceActivity::SetupFields failed");
            }
        }

        /// <summary>
        /// The returned task isn't awaited. Both called methods catch and log their own exceptions.
        /// </summary>
        void UseInsuranceClicked(object sender, System.EventArgs e) => UseSavedOrNewInsurance();

        void AddInsuranceClicked(object sender, System.EventArgs e) => OnAddInsuranceClicked();

        /// <summary>
        /// Touch fires for Down, Move and Up. Acting only on Up opens one picker per tap.
        /// </summary>
        void SubscriberDobTouched(object s, View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Up)
            {
                ShowDOBDialog();
            }
        }

        /// <summary>
        /// Hides the keyboard and opens a date picker seeded with _dobCurrent. Android's
        /// DatePickerDialog takes a zero-based month, hence Month - 1: 15 March 1980 is passed as
        /// 1980, 2, 15. On API level N exactly the dialog uses the default theme; every other level
        /// gets DialogPickerDateStyle.
        /// </summary>
        private void ShowDOBDialog()
        {
            UIHelper.HideSoftKeyboard(this);

            if (Build.VERSION.SdkInt == BuildVersionCodes.N)
            {
                DatePickerDialog picker = new DatePickerDialog(this, OnDateSet, _dobCurrent.Year, _dobCurrent.Month - 1, _dobCurrent.Day);
                picker.Show();
            }
            else
            {
                DatePickerDialog picker = new DatePickerDialog(this, Resource.Style.DialogPickerDateStyle, OnDateSet, _dobCurrent.Year, _dobCurrent.Month - 1, _dobCurrent.Day);
                picker.Show();
            }
        }

        /// <summary>
        /// e.Date is already a DateTime, so no month adjustment is needed on the way back. The
        /// picked date updates both the picker seed and the value that will be submitted. It is
        /// then validated immediately, so an error shows on the field before the button is pressed.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            try
            {
                _dobCurrent = e.Date;
                _subscriberDOB = _dobCurrent;

                _txtEnterSubscriberDob.Text = String.Format("{0:d}", _dobCurrent);
                bool valid = true;
                // The age argument is passed as 0. Only the field's error text and focus come from
                // this call.
                SetFieldError(_txtEnterSubscriberDob, PatientRegistration.Instance.ValidateDOB(_txtEnterSubscriberDob.Text.Trim(), patientAge: 0), ref valid);
            }
            catch (Exception ex) {
                Logger.Instance.Error(ex, "Date set failed");
            }
        }

        /// <summary>
        /// Reshapes the form for the newly selected insurance. In add mode any previous input is
        /// cleared, so values typed for one insurance don't carry over to another. In update mode
        /// the input is kept. Each optional row follows its Requires flag.
        /// </summary>
        void ShowOrHideFields()
        {
            if (_updatePatientInsuranceInfo == null)
            { 
                _txtEnterInsuranceName.Text = null;
                _txtEnterSubscriberId.Text = null;
                _txtEnterSubscriberFirstName.Text = null;
                _txtEnterSubscriberLastName.Text = null;
                _txtEnterSubscriberDob.Text = null;
            }

            if (_paymentScreenAddInsurance)
            {
                // In payment mode a new selection resets the checkbox to the server default,
                // discarding any earlier toggle.
                _chkSaveForFutureVisits.Checked = _insuranceSaveForFutureVisitsDefaultValue;
                _saveForFutureVisits = _insuranceSaveForFutureVisitsDefaultValue;
            }

            // _selectedInsurance must already be set, which InsuranceSelected does before calling
            // this method.
            if (_selectedInsurance.RequiresAlternateInsuranceName)
            {
                _llInsuranceName.Visibility = ViewStates.Visible;
            }
            else 
            {
                _llInsuranceName.Visibility = ViewStates.Gone;
            }
            if (_selectedInsurance.RequiresSubscriberName)
            {
                _llSubscriberFirstName.Visibility = ViewStates.Visible;
                _llSubscriberLastName.Visibility = ViewStates.Visible;
            }
            else
            {
                _llSubscriberFirstName.Visibility = ViewStates.Gone;
                _llSubscriberLastName.Visibility = ViewStates.Gone;
            }
            if (_selectedInsurance.RequiresSubscriberDateOfBirth)
            {
                _llSubscriberDob.Visibility = ViewStates.Visible;
                // Making the DOB row visible submits _dobCurrent until a date is picked. That is
                // today, or the stored DOB in update mode.
                _subscriberDOB = _dobCurrent;
            }
            else
            {
                _llSubscriberDob.Visibility = ViewStates.Gone;
                _subscriberDOB = null;
            }
        }

        void SaveForFutureVisitsToggle(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
                _saveForFutureVisits = true;
            else
                _saveForFutureVisits = false;
        }

        /// <summary>
        /// The position maps straight into _insuranceList because the adapter was built from that
        /// same list. Errors are cleared after the rows change, so messages from the previous
        /// insurance don't remain on hidden or reused fields.
        /// </summary>
        void InsuranceSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _selectedInsurance = _insuranceList[e.Position];
            _insuranceId = _selectedInsurance.InsuranceId;
            ShowOrHideFields();
            ClearValidationErrors();
        }

        /// <summary>
        /// The spinner's error sits on its Text1 view, which may not exist yet, hence the null
        /// check. The whole body is guarded because the views may not be bound if SetupFields
        /// failed.
        /// </summary>
        void ClearValidationErrors()
        {
            try {
                var insuranceSpinnerView = _spinnerSelectInsurance.FindViewById<TextView>(global::Android.Resource.Id.Text1);
                if (insuranceSpinnerView != null)
                {
                    insuranceSpinnerView.Error = null;
                }
                _txtEnterSubscriberId.Error = null;
                _txtEnterInsuranceName.Error = null;
                _txtEnterSubscriberFirstName.Error = null;
                _txtEnterSubscriberLastName.Error = null;
                _txtEnterSubscriberDob.Error = null;
            }
            catch (Exception ex) {
                Logger.Instance.Error(ex, "Exception trying to clear validation errors in AddInsuranceActivity");
            }
        }

        /// <summary>
        /// Payment-flow submit. It requires _visit, which comes from the visit extra, and it passes
        /// the selected insurance together with the typed subscriber data and the save flag.
        /// </summary>
        async Task UseSavedOrNewInsurance()
        {
            try
            {
                if (ValidateInputFields())
                {
                    Registration reg = new Registration();
                    UseSavedOrNewInsuranceInfoResponse response;

                    using (new UIUtilities.ProgressView(this, Localize.AlertTitleGettingInsuranceInfo.t(this)))
                    {
                        response = await reg.UseSavedOrNewInsurance(_visit.PatientVisit.PatientVisitIdEncrypted, null, insuranceId:_selectedInsurance.InsuranceId,
                             subscriberId: _txtEnterSubscriberId.Text, saveInsuranceForFutureVisits: _saveForFutureVisits,
                             subscriberFirstName: _txtEnterSubscriberFirstName.Text, subscriberLastName: _txtEnterSubscriberLastName.Text, subscriberDob: _subscriberDOB,
                             alternateInsuranceName: _txtEnterInsuranceName.Text);
                    }
                    // The caller receives the resulting insurance as JSON, plus a flag saying
                    // whether a copay exists. When there is no copay, the copay extra is null. For
                    // example, a copay of 20 yields the flag true and the JSON for 20.
                    if (response.Successful) {
                        UIHelper.HideSoftKeyboard(this);
                        var intent = new Intent();
                        intent.PutExtra(ApplicationSession.EXTRA_PATIENT_RETAIL_INSURANCE, JsonConvert.SerializeObject(response.PatientRetailInsuranceInfo));
                        intent.PutExtra(ApplicationSession.EXTRA_PATIENT_INSURANCE_COPAY_EXISTS, response.Copay.HasValue);
                        intent.PutExtra(ApplicationSession.EXTRA_PATIENT_INSURANCE_COPAY, response.Copay.HasValue ? JsonConvert.SerializeObject(response.Copay.Value) : null);
                        SetResult(Result.Ok, intent);
                        Finish();
                    }
                    else
                    {
                        MessageAlert.ShowAlertOKForErrorCode(this, Localize.AlertTitleError.t(this), response.Messages);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Instance.Debug("Use Save or new  insurance failed in insurance info tableview controller", ex);
            }
        }

        /// <summary>
        /// Non-payment submit. It updates the stored insurance when one came in the intent and adds
        /// a new one otherwise. On success it returns the selected catalog entry and the update
        /// flag to the caller, then finishes.
        /// </summary>
        async Task OnAddInsuranceClicked()
        {
            try
            {
                if (ValidateInputFields())
                {
                    Registration reg = new Registration();

                    // The choice between update and add rests on whether an existing insurance was
                    // passed in, not on _updateInsurance.
                    if (_updatePatientInsuranceInfo != null)
                    {
                        ServiceResponse response;
                        using (new UIUtilities.ProgressView(this, Localize.AlertTitleUpdatingInsurance.t(this)))
                        {
                            response = await reg.UpdatePatientInsuranceInfo(
                                 patientId:_patientIdEncrypted, patientInsuranceId:_updatePatientInsuranceInfo.PatientInsuranceId,
                                 insuranceId:_insuranceId, subscriberId:_txtEnterSubscriberId.Text, subscriberFirstName:_txtEnterSubscriberFirstName.Text, subscriberLastName:_txtEnterSubscriberLastName.Text,
                                 subscriberDob:_subscriberDOB, alternateInsuranceName:_txtEnterInsuranceName.Text);
                        }
                        if (response.Successful)
                        {
                            Logger.Instance.Info("Successfully updated insurance.");
                            var intent = new Intent();
                            intent.PutExtra(ApplicationSession.EXTRA_ADD_INSURANCE, JsonConvert.SerializeObject(_selectedInsurance));
                            intent.PutExtra(ApplicationSession.EXTRA_UPDATE_INSURANCE, _updateInsurance);
                            SetResult(Result.Ok, intent);
                            Finish();
                            UIHelper.HideSoftKeyboard(this);
                        }
                        else
                        {
                            MessageAlert.ShowAlertOKForErrorCode(this, Localize.AlertTitleError.t(this), response.Messages);
                        }
                    }
                    else {

                        ServiceResponse response;
                        using (new UIUtilities.ProgressView(this, Localize.AlertTitleAddingInsurance.t(this)))
                        {
                            response = await reg.AddPatientInsuranceInfo(
                                 patientId:_patientIdEncrypted, insuranceId:_insuranceId,
                                 subscriberId:_txtEnterSubscriberId.Text, subscriberFirstName:_txtEnterSubscriberFirstName.Text, subscriberLastName:_txtEnterSubscriberLastName.Text,
                                 subscriberDob:_subscriberDOB, alternateInsuranceName:_txtEnterInsuranceName.Text);
                        }
                        if (response.Successful)
                        {
                            Logger.Instance.Info("Successfully added insurance.");
                            var intent = new Intent();
                            intent.PutExtra(ApplicationSession.EXTRA_ADD_INSURANCE, JsonConvert.SerializeObject(_selectedInsurance));
                            intent.PutExtra(ApplicationSession.EXTRA_UPDATE_INSURANCE, _updateInsurance);
                            SetResult(Result.Ok, intent);
                            Finish();
                            UIHelper.HideSoftKeyboard(this);
                        }
                        else
                        {
                            MessageAlert.ShowAlertOKForErrorCode(this, Resource.String.title_error, response.Messages);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(ex, "AddInsuranceActivity::OnAddInsuranceClicked failed");
            }
        }

        /// <summary>
        /// Checks the spinner selection and then each input the selected insurance requires,
        /// setting error text on every failing field. It returns false when no insurance has been
        /// selected at all.
        /// </summary>
        bool ValidateInputFields()
        {
            var valid = true;
            // The placeholder row, or any entry with a blank id, marks the spinner with a
            // missing-insurance error.
            if (_selectedInsurance != null && string.IsNullOrWhiteSpace(_selectedInsurance.InsuranceId))
            {
                _spinnerSelectInsurance.FindViewById<TextView>(global::Android.Resource.Id.Text1).Error = GetString(Resource.String.error_missing_insurance);
                valid = false;
            }
            else
            { 
                valid = true;
            }
            if (_selectedInsurance != null)
            { 
                if (_selectedInsurance.RequiresSubscriberId)
                {
                    if (string.IsNullOrWhiteSpace(_txtEnterSubscriberId.Text))
                    {
                        _txtEnterSubscriberId.Error = GetString(Resource.String.error_missing_subscriber_id);
                        valid = false;
                    }
                    else 
                    {
                        valid = true;
                    }
                }
                if (_selectedInsurance.RequiresAlternateInsuranceName)
                {
                    // For each required field the PatientRegistration validator returns an error
                    // string, or an empty or null one when the value passes. Example: with names
                    // required and both names blank, both fields get errors and only the first
                    // name takes focus.
                    SetFieldError(_txtEnterInsuranceName, error: PatientRegistration.Instance.ValidateInsuranceName(_txtEnterInsuranceName.Text.Trim()), valid: ref valid);
                }
                if (_selectedInsurance.RequiresSubscriberName)
                {
                    SetFieldError(_txtEnterSubscriberFirstName, error: PatientRegistration.Instance.ValidateFirstName(_txtEnterSubscriberFirstName.Text.Trim()), valid: ref valid);
                    SetFieldError(_txtEnterSubscriberLastName, PatientRegistration.Instance.ValidateLastName(_txtEnterSubscriberLastName.Text.Trim()), ref valid);
                }
                if (_selectedInsurance.RequiresSubscriberDateOfBirth)
                {
                    SetFieldError(_txtEnterSubscriberDob, PatientRegistration.Instance.ValidateDOB(_txtEnterSubscriberDob.Text.Trim(), patientAge:0), ref valid);
                }
            }
            else
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Applies one validator result to a field. A non-empty error is shown and forces valid to
        /// false. The field takes focus only if valid was still true, so focus lands on the first
        /// failing field in check order. An empty or null error clears any earlier error on that
        /// field.
        /// </summary>
        void SetFieldError(TextView field, string error, ref bool valid)
        {
            if (!string.IsNullOrEmpty(error))
            {
                field.Error = error;
                if (valid)
                {
                    field.RequestFocus();
                }
                valid = false;
            }
            else
            {
                field.Error = null;
            }
        }
    }
}

using System;
using System.Globalization;

namespace Mobile.BLL.Common
{
    /// <summary>
    /// Checks of the patient's and subscriber's details: null when valid, else the message.
    /// </summary>
    public class PatientRegistration
    {
        public static PatientRegistration Instance { get; } = new PatientRegistration();

        public string ValidateInsuranceName(string insuranceName) => Required(insuranceName, "Please enter the insurance name");
        public string ValidateFirstName(string firstName) => Required(firstName, "Please enter the first name");
        public string ValidateLastName(string lastName) => Required(lastName, "Please enter the last name");

        /// <summary>
        /// dob is the current culture's short date, as the screens write it with "{0:d}". It may
        /// not be in the future, and must be at least patientAge years ago.
        /// </summary>
        public string ValidateDOB(string dob, int patientAge)
        {
            if (string.IsNullOrWhiteSpace(dob))
                return "Please enter the date of birth";
            if (!DateTime.TryParseExact(dob, "d", CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
                return "Please enter the date of birth as " + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            if (date > DateTime.Today)
                return "The date of birth may not be in the future";
            if (date > DateTime.Today.AddYears(-patientAge))
                return $"The patient must be at least {patientAge} years old";
            return null;
        }

        static string Required(string value, string message) => string.IsNullOrWhiteSpace(value) ? message : null;
    }
}

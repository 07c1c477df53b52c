namespace Mobile.Util.Common.Localization
{
    // Keys of localized texts; each names a string resource.
    public enum Localize
    {
        AlertTitleGettingInsuranceInfo,
        AlertTitleAddingInsurance,
        AlertTitleUpdatingInsurance,
        AlertTitleError,
        ButtonAddInsurance,
        ButtonUpdateInsurance
    }
}

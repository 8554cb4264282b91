namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// The outcome of <see cref="UrlValidator.Validate"/>: the first rule that the URL breaks.
    /// </summary>
    public enum UrlValidatorResultCode
    {
        Valid,
        NotWellFormed,
        UserInfoNotAllowed,
        QueryStringNotAllowed,
        FragmentNotAllowed,
        AlreadyInTheList,
        PathNotAllowed,
        InvalidScheme
    }
}

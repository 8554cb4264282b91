namespace Obrotro.DeliveryServices.Install.Tools.Resources.Images
{
    /// <summary>
    /// Status icons that the setup screens show beside a package.
    /// </summary>
    public enum ImageId
    {
        None,
        Spinner,
        Failure,
        Success
    }
}

namespace Obrotro.WindowsInstaller
{
    using System.ComponentModel;
    using System.Security;
    using System.Text;

    /// <summary>
    /// Provides information about currently installed products and associated features and components.
    /// </summary>
    /// <remarks>
    /// Typically, the product code is a GUID value that identifies a specific version of an application or component. Product codes correlate to the ProductCode column in the Property table. Other identifier types that are used by the Windows Installer are component codes, feature IDs and upgrade codes.
    /// </remarks>
    public static class Product
    {
        public static string GetProductInformation(string productCode, string propertyName)
        {
            int errorCode;

            int bufferSize = 0;
            // The first call passes no buffer in order to learn the length. Both ERROR_SUCCESS and
            // ERROR_MORE_DATA mean bufferSize now holds it.
            errorCode = UnsafeNativeMethods.MsiGetProductInfo(productCode, propertyName, null, ref bufferSize);

            switch (errorCode)
            {
                case (int)UnsafeNativeMethods.ERROR.SUCCESS:
                case (int)UnsafeNativeMethods.ERROR.MORE_DATA:
                    {
                        if (bufferSize == 0)
                        {
                            return string.Empty;
                        }

                        // The reported length leaves out the terminator, so a 5 character value
                        // needs a buffer of 6.
                        bufferSize++;
                        StringBuilder builder = new StringBuilder(bufferSize);
                        errorCode = UnsafeNativeMethods.MsiGetProductInfo(productCode, propertyName, builder, ref bufferSize);
                        if (errorCode != 0)
                        {
                            throw new Win32Exception(errorCode);
                        }

                        return builder.ToString();
                    }

                default:
                    throw new Win32Exception(errorCode);
            }
        }

        /// <summary>
        /// Determines the install state of the specified product.
        /// </summary>
        /// <param name="productCode">Specifies the GUID of the registered product</param>
        public static InstallState GetProductState(string productCode)
        {
            // The native result is cast without any check, so error codes and unknown states come
            // back as InstallState values.
            return (InstallState) UnsafeNativeMethods.MsiQueryProductState(productCode);
        }
    }
}

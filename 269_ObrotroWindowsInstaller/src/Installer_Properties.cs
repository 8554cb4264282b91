/*
 * Queries installed products through the Windows Installer API. It lists the products that share
 * an upgrade code, checks whether a product code is installed, and reads one named property of a
 * product. GetProductInfo turns the ProductProperty value into its property-name string before
 * asking the API, then grows its buffer once if the value does not fit. Failure codes other than
 * the expected ones are raised as a Win32Exception.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Obrotro.WindowsInstaller
{
    public static partial class Installer
    {
        public static IEnumerable<string> EnumerateProducts(string upgradeCode)
        {
            // EnumerateProductsIterator is an iterator, so its null and empty checks run on the
            // first MoveNext, not when this method returns. Each new enumeration starts again from
            // index 0.
            return EnumerateProductsIterator(upgradeCode);
        }

        /// <summary>
        /// Determines if a product is installed.
        /// </summary>
        /// <param name="productCode">The GUID product code.</param>
        /// <returns><c>true</c> if the product is installed; otherwise <c>false</c>.</returns>
        public static bool IsProductInstalled(string productCode)
        {
            if (productCode == null)
                throw new ArgumentNullException("productCode");
            if (productCode.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("productCode"));

            UnsafeNativeMethods.INSTALLSTATE value = UnsafeNativeMethods.MsiQueryProductState(productCode);
            // Only the DEFAULT and LOCAL states count as installed; any other state the query
            // returns yields false.
            return (value == UnsafeNativeMethods.INSTALLSTATE.INSTALLSTATE_DEFAULT || value == UnsafeNativeMethods.INSTALLSTATE.INSTALLSTATE_LOCAL);
        }

        /// <summary>
        /// Gets the product information. Available only to authorized users.
        /// </summary>
        /// <param name="productCode">The GUID product code.</param>
        /// <param name="property">The product property to retrieve.</param>
        /// <exception cref="ArgumentNullException">The productCode parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The productCode parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        /// <returns>The product information for the specified product.</returns>
        /// <remarks>The information retrievable using the ProductPropertyType enumeration must be contained within
        /// the map InstallPackage or InstallExecuteSequence.</remarks>
        public static string GetProductInfo(string productCode, ProductProperty property)
        {
            if (productCode == null)
                throw new ArgumentNullException("productCode");
            if (productCode.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("productCode"));

            string propertyName = ProductPropertyToString(property);

            // Starting with room for one character means the first call either fits the value or
            // reports MORE_DATA, with the needed length written back into size.
            int size = 1;
            StringBuilder buffer = new StringBuilder(size);
            int err = 0;
            err = UnsafeNativeMethods.MsiGetProductInfo(productCode, propertyName, buffer, ref size);

            if (err == (int)UnsafeNativeMethods.ERROR.MORE_DATA)
            {
                // The reported length leaves no room for the terminator, so two extra characters
                // are added. For example, a value of "1.2.3" reports 5, and the retry uses a
                // 7-character buffer.
                size += 2;
                buffer = new StringBuilder(size);
                err = UnsafeNativeMethods.MsiGetProductInfo(productCode, propertyName, buffer, ref size);
            }
            // Only one retry is made. An error from the first call other than MORE_DATA, or any
            // error from the retry, is thrown.
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);

            return buffer.ToString();
        }

        #region Internals

        /// <summary>
        /// Maps each ProductProperty value to the property name passed to MsiGetProductInfo. The
        /// strings match the member names, except that IntalledProductName maps to
        /// InstalledProductName.
        /// </summary>
        private static string ProductPropertyToString(ProductProperty property)
        {
            switch (property)
            {
                case ProductProperty.PackageName:
                    return "PackageName";
                case ProductProperty.Transforms:
                    return "Transforms";
                case ProductProperty.Language:
                    return "Language";
                case ProductProperty.ProductName:
                    return "ProductName";
                case ProductProperty.AssignmentType:
                    return "AssignmentType";
                case ProductProperty.InstanceType:
                    return "InstanceType";
                case ProductProperty.AuthorizedLUAApp:
                    return "AuthorizedLUAApp";
                case ProductProperty.PackageCode:
                    return "PackageCode";
                case ProductProperty.Version:
                    return "Version";
                case ProductProperty.ProductIcon:
                    return "ProductIcon";
                case ProductProperty.IntalledProductName:
                    return "InstalledProductName";
                case ProductProperty.VersionString:
                    return "VersionString";
                case ProductProperty.HelpLink:
                    return "HelpLink";
                case ProductProperty.HelpTelephone:
                    return "HelpTelephone";
                case ProductProperty.InstallLocation:
                    return "InstallLocation";
                case ProductProperty.InstallSource:
                    return "InstallSource";
                case ProductProperty.InstallDate:
                    return "InstallDate";
                case ProductProperty.Publisher:
                    return "Publisher";
                case ProductProperty.LocalPackage:
                    return "LocalPackage";
                case ProductProperty.URLInfoAbout:
                    return "URLInfoAbout";
                case ProductProperty.URLUpdateInfo:
                    return "URLUpdateInfo";
                case ProductProperty.VersionMajor:
                    return "VersionMajor";
                case ProductProperty.VersionMinor:
                    return "VersionMinor";
                case ProductProperty.ProductID:
                    return "ProductID";
                case ProductProperty.RegCompany:
                    return "RegCompany";
                case ProductProperty.RegOwner:
                    return "RegOwner";
                case ProductProperty.Uninstallable:
                    return "Uninstallable";
                case ProductProperty.PatchType:
                    return "PatchType";
                case ProductProperty.LUAEnabled:
                    return "LUAEnabled";
                case ProductProperty.DisplayName:
                    return "DisplayName";
                case ProductProperty.MoreInfoURL:
                    return "MoreInfoURL";
                case ProductProperty.LastUsedSource:
                    return "LastUsedSource";
                case ProductProperty.LastUsedType:
                    return "LastUsedType";
                case ProductProperty.MediaPackagePath:
                    return "MediaPackagePath";
                case ProductProperty.DiskPrompt:
                    return "DiskPrompt";
                default:
                    // Values with no case, such as a number cast to ProductProperty, fall through
                    // to an empty name that is passed to the API unchanged.
                    return "";
            }
        }

        private static IEnumerable<string> EnumerateProductsIterator(string upgradeCode)
        {
            if (upgradeCode == null)
                throw new ArgumentNullException("upgradeCode");
            if (upgradeCode.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("upgradeCode"));

            // One buffer is reused across calls. ToString copies its text, so each yielded string
            // stays valid after the next call overwrites the buffer.
            StringBuilder product = new StringBuilder(40);

            int err = 0;
            int i = 0;
            do
            {
                // Index i asks for the i-th related product, counting from 0.
                err = UnsafeNativeMethods.MsiEnumRelatedProducts(upgradeCode, 0, i, product);
                if (err == (int)UnsafeNativeMethods.ERROR.SUCCESS)
                {
                    yield return product.ToString();
                }
                else if (err != (int)UnsafeNativeMethods.ERROR.NO_MORE_ITEMS)
                {
                    // NO_MORE_ITEMS is the normal end of the list and is not thrown; any other
                    // code aborts enumeration with a Win32Exception.
                    throw new System.ComponentModel.Win32Exception(err);
                }
                // The loop stops as soon as a call does not succeed. An upgrade code with no
                // related products therefore yields nothing: the first call returns NO_MORE_ITEMS
                // and the loop ends.
                i++;
            } while (err == (int)UnsafeNativeMethods.ERROR.SUCCESS);
        }

        #endregion
    }
}

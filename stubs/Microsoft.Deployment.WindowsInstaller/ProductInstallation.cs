// Stand-in: an installed product, as the msi.dll stand-in (stubs/msi) records it.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class ProductInstallation
    {
        private const int ERROR_SUCCESS = 0;

        public ProductInstallation(string productCode)
        {
            ProductCode = productCode;
        }

        public static IEnumerable<ProductInstallation> AllProducts
        {
            get
            {
                StringBuilder product = new StringBuilder(39);
                for (int i = 0; MsiEnumProducts(i, product) == ERROR_SUCCESS; i++)
                {
                    yield return new ProductInstallation(product.ToString());
                }
            }
        }

        public string ProductCode { get; private set; }

        public string ProductName
        {
            get { return GetProductInfo("ProductName"); }
        }

        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            StringBuilder product = new StringBuilder(39);
            for (int i = 0; MsiEnumRelatedProducts(upgradeCode, 0, i, product) == ERROR_SUCCESS; i++)
            {
                yield return new ProductInstallation(product.ToString());
            }
        }

        private string GetProductInfo(string property)
        {
            int size = 0;
            if (MsiGetProductInfo(ProductCode, property, null, ref size) != ERROR_SUCCESS)
            {
                return null;
            }
            size++;
            StringBuilder value = new StringBuilder(size);
            return MsiGetProductInfo(ProductCode, property, value, ref size) == ERROR_SUCCESS ? value.ToString() : null;
        }

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        private static extern int MsiEnumProducts(int index, StringBuilder productBuffer);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        private static extern int MsiEnumRelatedProducts(string upgradeCode, int reserved, int index, StringBuilder productBuffer);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        private static extern int MsiGetProductInfo(string product, string property, StringBuilder valueBuffer, ref int valueSize);
    }
}

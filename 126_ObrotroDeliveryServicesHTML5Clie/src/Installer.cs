using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.HTML5Client.Feature.Installer.Properties;

namespace Obrotro.DeliveryServices.HTML5Client.Feature.Installer.Installer
{
    /// <summary>
    /// This configures the HTML5 client as a feature under CDS
    /// The feature has no UI per se.
    /// </summary>
    [RunInstaller(true)]
    public class Installer : PSSnapIn
    {
        #region Specification

        private IContainer components = null;

        #region Properties

        /// <summary>
        /// PowerShell registers the snap-in under this name and Add-PSSnapin loads it by it, so
        /// renaming it breaks existing registrations.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Obrotro.DeliveryServices.HTML5Client.Feature.Installer";
            }
        }
        public override string Vendor
        {
            get
            {
                return Properties.Resources.VendorResource;
            }
        }
        //this follows http://msdn.microsoft.com/en-us/library/ms478352(office.11).aspx
        //the form is library,value
        public override string VendorResource
        {
            get
            {
                return "Obrotro.DeliveryServices.Framework.Commands.Properties.Resources,VendorResource";
            }
        }
        public override string Description
        {
            get
            {
                return Properties.Resources.DescriptionResource;
            }
        }
        /// <summary>
        /// PowerShell reads this as "base name,resource name" to load the localized description;
        /// the base name comes from the resource class itself, so renaming that class needs no
        /// change here.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                //this "DescriptionResource" is a property name in the psd1 file. it has a special significance. do not change
                return typeof(Properties.Resources).FullName + ",DescriptionResource";
            }
        }

        #endregion
        #region Methods

        protected override void Dispose(bool disposing)
        {
            // components stays null until InitializeComponent runs, so it is checked before
            // disposing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new Container();
        }

        #endregion

        #endregion
    }
}

using System;
using System.CodeDom.Compiler;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    /// The version of the database schema (table schema_details, at most one row).
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="SubscriptionModel", Name="SchemaDetail")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class SchemaDetail : EntityObject
    {
        #region Factory Method

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public static SchemaDetail CreateSchemaDetail(global::System.Int32 majorVersion, global::System.Int32 minorVersion)
        {
            return new SchemaDetail() {MajorVersion = majorVersion, MinorVersion = minorVersion};
        }

        #endregion
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.Int32 MajorVersion
        {
            get
            {
                return _MajorVersion;
            }
            set
            {
                this.ReportPropertyChanging("MajorVersion");
                this._MajorVersion = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("MajorVersion");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.Int32 _MajorVersion;

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.Int32 MinorVersion
        {
            get
            {
                return _MinorVersion;
            }
            set
            {
                this.ReportPropertyChanging("MinorVersion");
                this._MinorVersion = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("MinorVersion");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.Int32 _MinorVersion;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.String Details
        {
            get
            {
                return _Details;
            }
            set
            {
                this.ReportPropertyChanging("Details");
                this._Details = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Details");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.String _Details;

        #endregion
    }
}

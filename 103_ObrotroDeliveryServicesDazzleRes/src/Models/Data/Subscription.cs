using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    /// A user's subscription to one resource (table subscriptions).
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="SubscriptionModel", Name="Subscription")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Subscription : EntityObject
    {
        #region Factory Method

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public static Subscription CreateSubscription(global::System.Int32 id, global::System.String resourceId, global::System.String subscriptionRef, global::System.Int32 status)
        {
            return new Subscription() {Id = id, ResourceId = resourceId, SubscriptionRef = subscriptionRef, Status = status};
        }

        #endregion
        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                this.ReportPropertyChanging("Id");
                this._Id = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Id");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.Int32 _Id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.String ResourceId
        {
            get
            {
                return _ResourceId;
            }
            set
            {
                this.ReportPropertyChanging("ResourceId");
                this._ResourceId = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ResourceId");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.String _ResourceId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.String SubscriptionRef
        {
            get
            {
                return _SubscriptionRef;
            }
            set
            {
                this.ReportPropertyChanging("SubscriptionRef");
                this._SubscriptionRef = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("SubscriptionRef");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.String _SubscriptionRef;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.Int32 Status
        {
            get
            {
                return _Status;
            }
            set
            {
                this.ReportPropertyChanging("Status");
                this._Status = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Status");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.Int32 _Status;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public global::System.String Metadata
        {
            get
            {
                return _Metadata;
            }
            set
            {
                this.ReportPropertyChanging("Metadata");
                this._Metadata = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Metadata");
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private global::System.String _Metadata;

        #endregion
        #region Navigation Properties

        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("SubscriptionModel", "FK_subscriptions_user_id", "User")]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public User User
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<User>("SubscriptionModel.FK_subscriptions_user_id", "User").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<User>("SubscriptionModel.FK_subscriptions_user_id", "User").Value = value;
            }
        }

        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public EntityReference<User> UserReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<User>("SubscriptionModel.FK_subscriptions_user_id", "User");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<User>("SubscriptionModel.FK_subscriptions_user_id", "User", value);
                }
            }
        }

        #endregion
    }
}

using System.CodeDom.Compiler;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;

[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("SubscriptionModel", "FK_subscriptions_user_id", "User", RelationshipMultiplicity.One, typeof(User), "Subscription", RelationshipMultiplicity.Many, typeof(Subscription))]

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    /// The object context of the subscription model (Subscription.csdl/.ssdl/.msl beside it): the
    /// users, their subscriptions and the schema version.
    /// </summary>
    public partial class SubscriptionEntities : ObjectContext
    {
        #region Constructors

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public SubscriptionEntities(string connectionString) : base(connectionString, "SubscriptionEntities")
        {
        }

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public SubscriptionEntities(EntityConnection connection) : base(connection, "SubscriptionEntities")
        {
        }

        #endregion

        #region ObjectSet Properties

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public ObjectSet<User> User
        {
            get
            {
                if ((_User == null))
                {
                    _User = base.CreateObjectSet<User>("User");
                }
                return _User;
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private ObjectSet<User> _User;

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public ObjectSet<Subscription> Subscription
        {
            get
            {
                if ((_Subscription == null))
                {
                    _Subscription = base.CreateObjectSet<Subscription>("Subscription");
                }
                return _Subscription;
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private ObjectSet<Subscription> _Subscription;

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public ObjectSet<SchemaDetail> SchemaDetail
        {
            get
            {
                if ((_SchemaDetail == null))
                {
                    _SchemaDetail = base.CreateObjectSet<SchemaDetail>("SchemaDetail");
                }
                return _SchemaDetail;
            }
        }
        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        private ObjectSet<SchemaDetail> _SchemaDetail;

        #endregion

        #region AddTo Methods

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public void AddToUser(User user)
        {
            base.AddObject("User", user);
        }

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public void AddToSubscription(Subscription subscription)
        {
            base.AddObject("Subscription", subscription);
        }

        [GeneratedCode("System.Data.Entity.Design.EntityClassGenerator", "4.0.0.0")]
        public void AddToSchemaDetail(SchemaDetail schemaDetail)
        {
            base.AddObject("SchemaDetail", schemaDetail);
        }

        #endregion
    }
}

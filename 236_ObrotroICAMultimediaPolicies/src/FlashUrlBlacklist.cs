namespace Obrotro.ICA.MultimediaPolicies
{
    using System.ComponentModel;
    using System.Linq.Expressions;

    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// A container for the values of the protocol HDX MediaStream for Flash URL blacklist setting.
    /// </summary>
    public sealed class FlashUrlBlacklist : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;
        public FlashUrlBlacklist(TransactionalCollection<string> initialValues)
        {
            _properties = new TransactionalPropertyBag(this);
            // Validation runs whenever the property bag raises Preparing, so any check added to
            // Validate applies to every transaction.
            _properties.Preparing += (s, e) => this.Validate();
            // Values has no setter, so the collection is stored only here; later edits go through
            // the collection itself.
            _properties.Set(() => this.Values, initialValues);
        }

        /// <summary>
        /// The value of the protocol HDX MediaStream for Flash URL blacklist setting.
        /// </summary>
        public StateDefault State
        {
            get { return _properties.Get(() => this.State); }
            set { _properties.Set(() => this.State, value); }
        }

        public TransactionalCollection<string> Values
        {
            get { return _properties.Get(() => this.Values); }
        }

        /// <summary>
        /// Handlers are kept by the property bag rather than by this class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}

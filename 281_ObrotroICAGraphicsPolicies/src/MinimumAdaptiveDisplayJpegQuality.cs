/*
 * Stores one policy setting as a StateDefault State and an AdaptiveDisplayJpegQualityOption Value
 * in a TransactionalPropertyBag keyed "State" and "Value". The bag's Preparing event runs
 * Validate. PropertyChanged handlers are registered on the bag with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class MinimumAdaptiveDisplayJpegQuality : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public MinimumAdaptiveDisplayJpegQuality()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public AdaptiveDisplayJpegQualityOption Value
        {
            get { return _properties.Get<AdaptiveDisplayJpegQualityOption>("Value"); }
            // Nothing checks the assigned value, so an integer cast to
            // AdaptiveDisplayJpegQualityOption that matches no member is stored as given.
            set { _properties.Set<AdaptiveDisplayJpegQualityOption>("Value", value); }
        }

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

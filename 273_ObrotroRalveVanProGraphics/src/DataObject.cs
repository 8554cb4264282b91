/*
 * Stores policy settings in transactional property bags: each class exposes typed properties that
 * read and write named entries, and forwards change subscriptions to its bag. Each class hooks its
 * bag's Preparing event so that its Validate runs then. For the quality object, Validate splits
 * the single Value integer into a maximum in the upper 16 bits and a minimum in the lower 16 bits.
 * It throws when either half is outside 0 to 100 or the minimum exceeds the maximum.
 */
using System;
using System.ComponentModel;

using Obrotro.GroupPolicy.Utilities.Transactions;

using Obrotro.RalveVan.ProGraphics.Resources;

namespace Obrotro.RalveVan.ProGraphics
{
    public enum State
    {
        NotConfigured = 0,
        Enabled = 1,
        Disabled = 2,
    }
    public enum StateDefault
    {
        NotConfigured = 0,
        Enabled = 1,
        UseDefault = 2,
    }

    public enum StateAllowed
    {
        NotConfigured = 0,
        Allowed = 1,
        Prohibited = 2,
    }
    public sealed class EnableLossless : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;
        public EnableLossless()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validation runs on Preparing rather than in the setters, so assignments are never
            // checked and an invalid value only throws once the bag raises Preparing.
            _properties.Preparing += delegate(object s, EventArgs e){this.Validate(); };
        }

        public StateAllowed State
        {
              get{return _properties.Get<StateAllowed>("State");}
              set{_properties.Set<StateAllowed>("State", value);}
        }

       public event PropertyChangedEventHandler PropertyChanged
       {
         add{_properties.AddPropertyChangedHandler(this, value);}
         remove{_properties.RemovePropertyChangedHandler(this, value);}
       }    

        public void Validate()
        {
        }

    }

    public sealed class ProGraphicsObj : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;
        public ProGraphicsObj()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += delegate(object s, EventArgs e){this.Validate(); };
        }

        public StateDefault State
        {
              get{return _properties.Get<StateDefault>("State");}
              set{_properties.Set<StateDefault>("State", value);}
        }

        /// <summary>
        /// Packed pair: bits 16 and up hold the maximum and bits 0 to 15 the minimum; for example
        /// 0x0050001E means max 80 and min 30.
        /// </summary>
        public int Value
        {
              get{return _properties.Get<int>("Value");}
              set{_properties.Set<int>("Value", value);}
        }

       public event PropertyChangedEventHandler PropertyChanged
       {
         add{_properties.AddPropertyChangedHandler(this, value);}
         remove{_properties.RemovePropertyChangedHandler(this, value);}
       }    

        public void Validate()
        {
            OnValidate();
        }

        private void OnValidate()
        {
            int minMax = Value;
            // The arithmetic shift keeps the sign, so a negative Value gives a negative max and
            // fails the range test below.
            int max = minMax >> 16;
            int min = minMax & 0xFFFF;
            // Both bounds are inclusive, so 0 and 100 pass for either half.
            if ((min < 0) || (min > 100) ||
                (max < 0) || (max > 100))
            {
                throw new InvalidOperationException(ProGraphicsresources.Validation_ValueOutOfRange);
            }
            // Equal halves pass; Value 0x0032004B gives max 50 and min 75, so it throws here.
            if (min > max)
            {
                throw new InvalidOperationException(ProGraphicsresources.Validation_MinGreaterThanMax);
            }
       }


    }
}

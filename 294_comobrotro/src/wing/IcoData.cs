using System;
using System.Collections.Generic;

namespace com.obrotro.wing
{
    /// <summary>
    /// IcoData holds a copy of raw icon data.
    /// </summary>
    public class IcoData
    {
        private byte[] data;

        /// <summary>
        /// The icon data.  Setting it copies the bytes and rejects a null reference.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
            private set
            {
                if (value == null)
                {
                    throw new ArgumentException("value cannot be null");
                }

                // The incoming array is copied, so later changes by the caller never reach this
                // object. The getter, however, returns the internal array itself.
                data = new byte[value.Length];
                value.CopyTo(data, 0);
            }
        }

        public IcoData(byte[] data)
        {
            Data = data;
        }
    }
}

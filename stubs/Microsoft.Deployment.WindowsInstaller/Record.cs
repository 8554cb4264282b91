// Stand-in: a Windows Installer record, numbered fields 0..FieldCount holding text or integers.
using System;
using System.Globalization;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Record
    {
        private readonly object[] fields;

        public Record(int fieldCount)
        {
            fields = new object[fieldCount + 1];
        }

        public int FieldCount
        {
            get { return fields.Length - 1; }
        }

        public object this[int field]
        {
            get { return fields[CheckField(field)]; }
            set { fields[CheckField(field)] = value; }
        }

        public void SetInteger(int field, int value)
        {
            fields[CheckField(field)] = value;
        }

        public int GetInteger(int field)
        {
            return Convert.ToInt32(fields[CheckField(field)], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The fields 1..n as "n: value", as the host writes them to its log.
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", Enumerable.Range(1, FieldCount).Select(i => string.Format(CultureInfo.InvariantCulture, "{0}: {1}", i, fields[i])));
        }

        private int CheckField(int field)
        {
            if (field < 0 || field >= fields.Length)
            {
                throw new ArgumentOutOfRangeException("field");
            }
            return field;
        }
    }
}

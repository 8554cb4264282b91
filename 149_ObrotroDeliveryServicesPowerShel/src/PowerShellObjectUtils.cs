/*
 * Reads typed values from the members of PowerShell output objects. The extension class only
 * forwards to the static helpers. The helpers treat missing data in two ways. The bool, int and
 * long readers index Members directly and then convert, so they cannot report absence. The string,
 * object, typed, array and certificate readers go through TryGetMemberValue, which yields null
 * when the object or the member is absent. HasResult is the check the command base classes run
 * before handing output on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public static class PowerShellObjectExtensions
    {
        public static bool GetBoolValue(this PSObject psObject, string memberName)
        {
            return PowerShellObjectUtils.GetBoolMemberValue(psObject, memberName);
        }

        public static int GetIntValue(this PSObject psObject, string memberName)
        {
            return PowerShellObjectUtils.GetIntMemberValue(psObject, memberName);
        }

        public static long GetLongValue(this PSObject psObject, string memberName)
        {
            return PowerShellObjectUtils.GetLongMemberValue(psObject, memberName);
        }

        public static TEnum GetEnumValue<TEnum>(this PSObject psObject, string memberName)
        {
            return PowerShellObjectUtils.GetEnumValue<TEnum>(psObject, memberName);
        }

        public static string GetStringValue(this PSObject psObject, string memberName)
        {
            return PowerShellObjectUtils.GetStringMemberValue(psObject, memberName);
        }

        public static X509Certificate2 GetCertificateValue(this PSObject psObject, string memberName)
        {
            return PowerShellObjectUtils.GetCertificateMemberValue(psObject, memberName);
        }

        public static T GetValue<T>(this PSObject psObject, string memberName) where T : class
        {
            return PowerShellObjectUtils.GetMemberValue<T>(psObject, memberName);
        }

        /// <summary>
        /// The parser receives null when the member is missing or its value is not a PSObject, so
        /// it must accept null.
        /// </summary>
        public static T GetValue<T>(this PSObject psObject, string memberName, Func<PSObject, T> parser) where T : class
        {
            PSObject mbrValue = PowerShellObjectUtils.GetMemberValue<PSObject>(psObject, memberName);
            return parser(mbrValue);
        }

        public static IEnumerable<T> GetValues<T>(this PSObject psObject, string memberName) where T : class
        {
            return PowerShellObjectUtils.GetMemberValues<T>(psObject, memberName);
        }
    }


    public static class PowerShellObjectUtils
    {
        public static bool GetBoolMemberValue(this PSObject psObject, string memberName)
        {
            // A missing member leaves psMemberInfo null, so reading Value throws. A null value
            // converts to false, and a string must be "True" or "False" in any casing.
            PSMemberInfo psMemberInfo = psObject.Members[memberName];
            return Convert.ToBoolean(psMemberInfo.Value);
        }

        public static int GetIntMemberValue(PSObject psObject, string memberName)
        {
            PSMemberInfo psMemberInfo = psObject.Members[memberName];
            // Convert.ToInt32 turns null into 0 and "42" into 42, rounds 2.5 to 2 and 3.5 to 4,
            // and throws OverflowException outside int range; a missing member throws as in the
            // bool reader.
            return Convert.ToInt32(psMemberInfo.Value);
        }

        public static long GetLongMemberValue(this PSObject psObject, string memberName)
        {
            PSMemberInfo psMemberInfo = psObject.Members[memberName];
            // Same conversion rules as the int reader, widened to the long range.
            return Convert.ToInt64(psMemberInfo.Value);
        }

        public static string GetStringMemberValue(this PSObject psObject, string memberName)
        {
            object theValue;
            // A missing object or member gives null, but a member whose value is null gives an
            // empty string.
            return TryGetMemberValue(psObject, memberName, out theValue) ? Convert.ToString(theValue) : null;
        }

        public static T GetMemberValue<T>(PSObject psObject, string memberName) where T : class
        {
            // The as cast turns a value of another type into null, so that case cannot be told
            // apart from a missing member.
            return GetMemberValue(psObject, memberName) as T;
        }

        public static object GetMemberValue(this PSObject psObject, string memberName)
        {
            object theValue;
            return TryGetMemberValue(psObject, memberName, out theValue) ? theValue : null;
        }

        public static bool TryGetMemberValue(PSObject psObject, string memberName, out object value)
        {
            value = null;
            if (psObject == null)
            {
                return false;
            }
          
            // The member indexer returns null for an unknown name rather than throwing.
            var psMemberInfo = psObject.Members[memberName];
            if (psMemberInfo == null)
            {
                return false;
            }

            value = psMemberInfo.Value;
            return true;
        }

        public static IEnumerable<T> GetMemberValues<T>(PSObject psObject, string memberName)
        {
            // Array covariance lets reference-type arrays such as string[] through, but an int[]
            // or a single value yields an empty sequence. Elements of the wrong type throw
            // InvalidCastException, and because this is an iterator, all of this happens only when
            // the caller enumerates.
            object[] theValue = TryGetMemberValue(psObject, memberName, out var memberValue) ? memberValue as object[] : null;
            if (theValue != null)
            {
                foreach (var t in theValue)
                {
                    yield return (T)t;
                }
            }
        }

        public static TEnum GetEnumValue<TEnum>(PSObject psObject, string memberName)
        {
            // A missing member passes null and throws ArgumentNullException, an unknown name
            // throws ArgumentException, matching is case-sensitive, and a numeric string such as
            // "2" parses to the value 2.
            return (TEnum)Enum.Parse(typeof(TEnum), GetStringMemberValue(psObject, memberName));
        }

        public static bool HasResult(this Collection<PSObject> results)
        {
            // Only the first element is checked, so output of [null, x] counts as having no
            // result.
            bool hasResult = results != null && results.Count > 0 && results[0] != null;
            return hasResult;
        }

        public static X509Certificate2 GetCertificateMemberValue(PSObject psObject, string memberName)
        {
            // Goes through GetMemberValue, so a missing member gives null and then a null
            // certificate.
            object theValue = psObject.GetValue<object>(memberName);
            X509Certificate2 cert = UnwrapIfRequired<X509Certificate2>(theValue);
            return cert;
        }

        public static T UnwrapIfRequired<T>(object objectOrPSObject ) where T : class
        {
            // Member values may come wrapped in a PSObject, and the wrapped object is returned
            // when it has the requested type. Otherwise the as cast below is applied to the
            // wrapper itself and usually gives null.
            if (objectOrPSObject is PSObject psObject)
                if (psObject.BaseObject is T)
                    return (T)psObject.BaseObject;

            return objectOrPSObject as T;
        }
    }
}

/*
 * Supplies the fixed set of password-change choices shown in a picker. Each choice pairs a
 * PasswordChangeOption value with a localized caption from the resources. The static list is built
 * on first access and then shared, so every caller, including ForPasswordChangeOptionType, gets
 * the same three instances. Equality and hashing compare Type and Caption, so a looked-up entry
 * matches a list item even when the references differ.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    public class PasswordChangeOptionType
    {
        /// <summary>
        /// Backing field for the lazily created list; it stays null until PasswordChangeOptions is
        /// first read.
        /// </summary>
        private static List<PasswordChangeOptionType> passwordChangeOptions;

        public PasswordChangeOption Type { get; set; }

        public string Caption { get; set; }

        public static List<PasswordChangeOptionType> PasswordChangeOptions
        {
            get
            {
                // The ?? with an assignment creates the list only while the field is null. Later
                // reads return the stored list, in the order Always, ExpiredOnly, Never.
                return passwordChangeOptions ??
                       (passwordChangeOptions = new List<PasswordChangeOptionType>
                                                    {
                                                        new PasswordChangeOptionType
                                                            {
                                                                Caption = Properties.Resources.PasswordOptionsFormControl_AllowUsersToChangePasswords_AtAnyTime,
                                                                Type = PasswordChangeOption.Always
                                                            },
                                                        new PasswordChangeOptionType
                                                            {
                                                                Caption =
                                                                    Properties.Resources.
                                                                    PasswordOptionsFormControl_AllowUsersToChangePasswords_WhenExpired,
                                                                Type = PasswordChangeOption.ExpiredOnly
                                                            },
                                                        new PasswordChangeOptionType
                                                            {
                                                                Caption = Properties.Resources.PasswordOptionsFormControl_AllowUsersToChangePasswords_DontAllow,
                                                                Type = PasswordChangeOption.Never
                                                            }
                                                    });
            }
        }

        public static PasswordChangeOptionType ForPasswordChangeOptionType(PasswordChangeOption passwordChangeOption)
        {
            // Returns the shared list entry whose Type matches, or null when no entry has that
            // value, such as an enum value other than the three listed.
            return PasswordChangeOptions.FirstOrDefault(p => p.Type == passwordChangeOption);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check rather than is, so an instance of a derived type never equals a
            // PasswordChangeOptionType.
            if (obj.GetType() != typeof (PasswordChangeOptionType)) return false;
            return Equals((PasswordChangeOptionType) obj);
        }

        public bool Equals(PasswordChangeOptionType other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Both Type and Caption must match, so two entries with the same Type but different
            // captions are not equal.
            return Equals(other.Type, Type) && Equals(other.Caption, Caption);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, which keeps equal objects on equal
            // hashes. With a null Caption the result is just the Type hash times 397.
            return (Type.GetHashCode()*397) ^ (Caption != null ? Caption.GetHashCode() : 0);
        }
    }
}

/*
 * Holds login settings (auto-login default, whether users may change it, the auth point, and
 * whether locked or disabled account errors are hidden) with value equality.
 */
using System;
using com.obrotro.wi.config.auth;

namespace com.obrotro.wi.config {
    public sealed class AuthenticationConfiguration {

        public override int GetHashCode() {
            int result = 1;
            // Folds each field into a running total times 31, with 1231 and 1237 for true and
            // false; all defaults with a null authPoint give 1, 1262, 39122, 1214013, then
            // 37635640.
            result = 31 * result + (allowCustomizeAutoLogin ? 1231 : 1237);
            result = 31 * result + ((authPoint == null) ? 0 : authPoint.GetHashCode());
            result = 31 * result + (autoLoginDefault ? 1231 : 1237);
            result = 31 * result + (hideAccountLockedDisabledErrors ? 1231 : 1237);
            return result;
        }

        public override bool Equals(object o) {
            AuthenticationConfiguration a = o as AuthenticationConfiguration;
            if (a == null) return false;
            // Object.Equals handles a null authPoint on either side and otherwise defers to the
            // auth point's own Equals.
            return Object.Equals(authPoint, a.authPoint) && (autoLoginDefault == a.autoLoginDefault) &&
                (allowCustomizeAutoLogin == a.allowCustomizeAutoLogin) && (hideAccountLockedDisabledErrors == a.hideAccountLockedDisabledErrors);
        }

        public bool getAutoLoginDefault() {
            return autoLoginDefault;
        }

        public void setAutoLoginDefault(bool value) {
            autoLoginDefault = value;
        }

        public bool getAllowCustomizeAutoLogin() {
            return allowCustomizeAutoLogin;
        }

        public void setAllowCustomizeAutoLogin(bool value) {
            allowCustomizeAutoLogin = value;
        }

        public void setAuthPoint(AuthPoint value) {
            authPoint = value;
        }

        public AuthPoint getAuthPoint() {
            return authPoint;
        }

        public bool getHideAccountLockedDisabledErrors() {
            return hideAccountLockedDisabledErrors;
        }

        public void setHideAccountLockedDisabledErrors(bool value) {
            hideAccountLockedDisabledErrors = value;
        }

        /// <summary>
        /// Both auto-login switches start true; hideAccountLockedDisabledErrors starts false and
        /// authPoint null.
        /// </summary>
        private bool autoLoginDefault = true;
        private bool allowCustomizeAutoLogin = true;
        private AuthPoint authPoint;
        private Boolean hideAccountLockedDisabledErrors;
    }
}

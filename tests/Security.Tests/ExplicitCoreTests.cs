/*
 * Builds the explicit authentication logic from configuration and checks its answers for sign-in
 * and for changing an expired password. CreateExplicit writes the users file and loads an
 * explicitBL section before every test, which matters because the test configuration is
 * process-wide. The factory then combines the parsed settings with authentication settings that
 * decide whether account errors are hidden. Tests call Authenticate and ChangeExpiredPassword on
 * one instance, and a change depends on the state left by an earlier Authenticate that reported an
 * expired password.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The explicit core as the authentication service configures it: the authenticator named in
    /// its settings (here the Windows domain stand-in, fed from a users file) checks the user name
    /// and password, and the core applies its password rules.
    /// </summary>
    public class ExplicitCoreTests
    {
        private static IExplicit CreateExplicit(string allowPasswordChange = "ExpiredOnly", bool hideAccountErrors = false)
        {
            // The flags after each password mark bob as expired, carol as disabled and erin as
            // three days from expiry; alice has no flag.
            TestDomain.WriteUsers(@"CORP\alice:Secret1", @"CORP\bob:Old1:expired", @"CORP\carol:Secret1:disabled", @"CORP\erin:Secret1:expiresin=3");
            // CORP is the default domain, and CORP and LAB are the only listed domains. The
            // warning period is 5 days, and allowUserPasswordChange comes from the parameter so
            // that tests can switch it.
            TestConfiguration.Load("explicit",
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"explicitBL\" type=\"Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.ExplicitSectionHandler, Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration\" /></sectionGroup>",
                "<obrotro.deliveryservices><explicitBL authenticator=\"windowsDomain\" allowUserPasswordChange=\"" + allowPasswordChange + "\" showPasswordExpiryWarning=\"Custom\" passwordExpiryWarningPeriod=\"5\">" +
                "<domainSelection default=\"CORP\"><add domain=\"CORP\" /><add domain=\"LAB\" /></domainSelection></explicitBL></obrotro.deliveryservices>");

            var authentication = new Obrotro.DeliveryServices.Security.Authentication.Configuration.AuthenticationSettings { HideAccountErrors = hideAccountErrors };
            return new ExplicitFactory(new ExplicitSettingsParser().CreateExplicitSettings(), authentication).CreateInstance();
        }

        [Fact]
        public void UserWithTheRightPasswordIsAuthenticatedInTheDefaultDomain()
        {
            // With a null domain the default CORP is used, which gives the identity CORP\alice.
            var result = CreateExplicit().Authenticate("alice", null, "Secret1");

            Assert.Equal(AuthenticationStatus.Success, result.AuthenticationStatus);
            Assert.Equal(@"CORP\alice", result.UserInfo.UserIdentity);
        }

        [Theory]
        [InlineData("", "CORP", "Secret1", AuthenticationStatus.FailedBlankUsername)]
        [InlineData("alice", "CORP", "", AuthenticationStatus.FailedPasswordComplexity)]
        [InlineData(@"a\b\c", null, "Secret1", AuthenticationStatus.FailedInvalidCredentialFormat)]
        [InlineData(@"OTHER\alice", null, "Secret1", AuthenticationStatus.FailedInvalidDomain)]
        [InlineData("alice", "CORP", "wrong", AuthenticationStatus.Failed)]
        [InlineData("carol", "CORP", "Secret1", AuthenticationStatus.FailedAccountDisabled)]
        public void BadSignInsReportWhatWasWrong(string user, string domain, string password, AuthenticationStatus expected)
        {
            // In these cases the two backslashes in a\b\c make the name unparsable, OTHER is not a
            // listed domain, and an empty password is reported as a complexity failure rather than
            // a wrong password.
            Assert.Equal(expected, CreateExplicit().Authenticate(user, domain, password).AuthenticationStatus);
        }

        [Fact]
        public void AccountErrorsAreHiddenWhenConfigured()
        {
            var result = CreateExplicit(hideAccountErrors: true).Authenticate("carol", "CORP", "Secret1");

            // With hideAccountErrors set to true, carol's disabled account reads as a plain
            // failure, so a caller cannot tell it apart from a wrong password.
            Assert.Equal(AuthenticationStatus.Failed, result.AuthenticationStatus);
        }

        [Fact]
        public void PasswordCloseToExpiryGivesAWarning()
        {
            var result = CreateExplicit().Authenticate("erin", "CORP", "Secret1");

            Assert.True(result.IsSuccess());
            // erin's 3 days fall within the 5-day warning period, so sign-in returns the
            // expiry-period status, and IsSuccess counts that status as a success.
            Assert.Equal(AuthenticationStatus.SuccessInExpiryPeriod, result.AuthenticationStatus);
            Assert.Equal(3, result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry);
        }

        [Fact]
        public void ExpiredPasswordMustBeChangedWithTheOldOneAndThenWorks()
        {
            var logic = CreateExplicit();
            Assert.Equal(AuthenticationStatus.FailedChangeExpiredSecret, logic.Authenticate("bob", "CORP", "Old1").AuthenticationStatus);
            // The failed sign-in records which user must change the password, and the
            // ChangeExpiredPassword calls below act for that user without taking a name.
            Assert.Equal(@"CORP\bob", logic.ExpiredUser);

            // A wrong old password and an empty new one both fail without clearing that state, so
            // the next call can still succeed.
            Assert.Equal(ChangePasswordStatus.OldInvalid, logic.ChangeExpiredPassword("wrong", "New1").ChangePasswordStatus);
            Assert.Equal(ChangePasswordStatus.NewInvalid, logic.ChangeExpiredPassword("Old1", "").ChangePasswordStatus);
            Assert.True(logic.ChangeExpiredPassword("Old1", "New1").IsSuccess());

            // After a successful change no expired user is left, so a further change call throws.
            Assert.Throws<InvalidOperationException>(() => logic.ChangeExpiredPassword("New1", "New2"));
            Assert.Equal(AuthenticationStatus.Success, logic.Authenticate("bob", "CORP", "New1").AuthenticationStatus);
        }

        [Fact]
        public void ExpiredPasswordCannotBeChangedWhenChangesAreNeverAllowed()
        {
            var logic = CreateExplicit("Never");

            // When changes are never allowed, the same expired password is reported as plainly
            // expired and no change can follow.
            Assert.Equal(AuthenticationStatus.FailedSecretExpired, logic.Authenticate("bob", "CORP", "Old1").AuthenticationStatus);
            Assert.Throws<InvalidOperationException>(() => logic.ChangeExpiredPassword("Old1", "New1"));
        }

        [Fact]
        public void ThePasswordChangeSettingIsReadWhateverItsCase()
        {
            var logic = CreateExplicit("never");

            // Lower-case never gives the same result as Never.
            Assert.Equal(AuthenticationStatus.FailedSecretExpired, logic.Authenticate("bob", "CORP", "Old1").AuthenticationStatus);
        }
    }
}

/*
 * Checks how StartupModulesHelper drives modules through their phases, using modules that append
 * each call to one shared list.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Mvc;
using Xunit;

namespace WebApplication.Tests
{
    public class StartupModulesTests
    {
        [Fact]
        public void EachPhaseRunsForEveryModuleBeforeTheNextAndAFailureNamesItsPhase()
        {
            var calls = new List<string>();
            var modules = new[] { new RecordingModule("a", calls), new RecordingModule("b", calls) };

            StartupModulesHelper.RunStartupModules(modules);

            // Each phase finishes for both modules before the next phase starts. No 'initialize'
            // entries appear, so the helper does not call Initialize.
            Assert.Equal(new[] { "pre a", "pre b", "register a", "register b", "post a", "post b" }, calls);

            var failure = new InvalidOperationException();
            // Module c throws from RegisterComponents; its 'pre c' entry is still added to the
            // shared list but is not checked.
            var error = Assert.Throws<StartupModuleException>(() => StartupModulesHelper.RunStartupModules(new[] { new RecordingModule("c", calls, failure) }));
            // The helper wraps the original exception rather than replacing it, and its message
            // names the registration phase.
            Assert.Same(failure, error.InnerException);
            Assert.StartsWith("Component failed to register", error.Message);
        }

        private class RecordingModule : IStartupModule
        {
            private readonly string name;
            private readonly List<string> calls;
            private readonly Exception registrationFailure;

            public RecordingModule(string name, List<string> calls, Exception registrationFailure = null)
            {
                this.name = name;
                this.calls = calls;
                this.registrationFailure = registrationFailure;
            }

            public void Initialize() { calls.Add("initialize " + name); }

            public void PreRegisterComponents() { calls.Add("pre " + name); }

            public void RegisterComponents()
            {
                // Because the module throws before recording, a failing module leaves no
                // 'register' entry.
                if (registrationFailure != null)
                {
                    throw registrationFailure;
                }
                calls.Add("register " + name);
            }

            public void PostRegisterComponents() { calls.Add("post " + name); }
        }
    }
}

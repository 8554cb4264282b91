/*
 * Records package error messages in the engine's property store as Packages.Errors.0, 1 and so on,
 * with the newest message at index 0.
 */
namespace Obrotro.Velbelia.Package.Implementations
{
    using Obrotro.Velbelia.Common;

    /// <summary>
    /// Implementation of <see cref="IPackageErrors"/>.
    /// </summary>
    internal class PackageErrors : IPackageErrors
    {
        private IVelbeliaEngine _engine;

        public PackageErrors()
        {
            _engine = ServiceLocator.GetService<IVelbeliaEngine>();
        }

        /// <summary>
        /// The message is dropped when ServiceLocator gave no engine. It is expanded once, and
        /// messages that are shifted later are not expanded again.
        /// </summary>
        public void WriteError(string message)
        {
            if (_engine == null)
            {
                return;
            }
            WriteError(Expression.EvaluateString(message), 0);
        }

        /// <summary>
        /// Pushes any entry at index one slot up, recursively, before writing. Example: with 0="A"
        /// and 1="B", writing "C" first moves B to 2, then A to 1, and then puts C at 0.
        /// </summary>
        private void WriteError(string message, int index)
        {
            var errorKey = "Packages.Errors." + index;
            if (_engine.PropertyStore.ContainsKey(errorKey))
            {
                var otherMessage = _engine.PropertyStore["Packages.Errors." + index.ToString()];
                WriteError(otherMessage, index + 1);
            }

            _engine.PropertyStore["Packages.Errors." + index.ToString()] = message; 
        }
    }
}

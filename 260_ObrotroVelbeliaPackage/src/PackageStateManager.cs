/*
 * Computes a package's new state from an install condition: a true condition gives Successful.
 */
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    internal class PackageStateManager
    {
        public static PackageState EvaluateState(string condition, PackageState oldState)
        {
            var newState = oldState;

            // A null or empty condition keeps oldState; a false one only demotes a Successful
            // package to Unknown.
            if (!string.IsNullOrEmpty(condition))
            {
                bool conditionSucceded = Expression.EvaluateCondition(condition);
                bool reinstalling = oldState == PackageState.Successful;

                if (conditionSucceded)
                {
                    newState = PackageState.Successful;
                }
                else if (reinstalling)
                {
                    newState = PackageState.Unknown;
                }
            }

            return newState;
        }
    }
}

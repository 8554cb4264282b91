using System;
using System.Collections.Generic;

using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace Utilities
{
    public static class RandomUtilities
    {
        public static int GetRandom(int max)
        {
            if (max <= 0) 
                throw new ArgumentException("max");

            // Returns a value from 0 up to max-1.
            return RandomNumberGenerator.Next(0, max);
        }

        public static IEnumerable<T> GetInRandomOrder<T>(IEnumerable<T> values, Func<int, int> randomNumberGenerator = null)
        {
            // This method takes a set of input values, and iterates over them in a random order.
            // The quality of the randomness is determined by the randomNumberGenerator. By default, we use
            // our own RandomNumberGenerator.Next.

            randomNumberGenerator = randomNumberGenerator ?? GetRandom;
            // Copies the input first, so the caller's collection is not changed and is read only
            // once.
            var valuesToProcess = new List<T>(values);
            var remaining = valuesToProcess.Count;

            while (remaining > 0)
            {
                // The generator must return a value from 0 to remaining-1; each item comes out
                // exactly once.
                var index = randomNumberGenerator(remaining);
                var item = valuesToProcess[index];
                valuesToProcess.RemoveAt(index);
                yield return item;
                remaining--;
            }
        }
    }
}

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// Two values held together, such as an event sender and its handler. Two pairs are equal when
    /// both their values are equal, so a pair built again from the same values finds the stored one.
    /// </summary>
    public struct Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
            : this()
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }

        public TSecond Second { get; private set; }
    }
}

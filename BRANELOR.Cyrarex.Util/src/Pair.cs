namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Two values held together.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        private readonly TFirst _first;
        private readonly TSecond _second;

        public Pair(TFirst first, TSecond second)
        {
            _first = first;
            _second = second;
        }

        public TFirst GetFirst()
        {
            return _first;
        }

        public TSecond GetSecond()
        {
            return _second;
        }
    }
}

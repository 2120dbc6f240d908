namespace Model914.Diagnostics.Utilities
{
    // A bool that can also be unknown (the default) until it has been read from the card.
    public struct DBBool
    {
        public static readonly DBBool UNKNOWN = new DBBool(0);
        public static readonly DBBool DBFalse = new DBBool(-1);
        public static readonly DBBool DBTrue = new DBBool(1);

        private readonly int _value;

        private DBBool(int value)
        {
            _value = value;
        }

        public static explicit operator DBBool(bool x)
        {
            return x ? DBTrue : DBFalse;
        }

        /// <summary>
        /// UNKNOWN (0) is neither true nor false, so an if on it takes the else branch, the same as
        /// DBFalse.
        /// </summary>
        public static bool operator true(DBBool x)
        {
            return x._value > 0;
        }

        public static bool operator false(DBBool x)
        {
            return x._value < 0;
        }
    }
}

namespace DALVERA.Common.Utilities
{
    /// <summary>Keeps track of the number of clock ticks since the beginning of the year</summary>
    public static class ReferenceTick
    {
        /// <summary>
        /// Set once per process, so after the year changes Elapsed keeps counting from the January
        /// 1 that applied at startup.
        /// </summary>
        public static long Value { get => _refTicks; }

        // Returns elapsed ticks since the beginning of the reference year
        public static long Elapsed { get => DateTime.Now.Ticks - _refTicks; }

        public static (DateTime dateTime, long elapsedTicks) DateTimeAndElapsed()
        {
            DateTime dateTime = DateTime.Now;
            long elapsed = dateTime.Ticks - _refTicks;
            return (dateTime, elapsed);
        }
        /// <summary>Returns the Ticks value for the given year. Useful for calculating the number of elapsed clock ticks since the beginning of the year</summary>
        public static long GetReferenceYearTicks(int year) => DateTime.Parse(year + "-01-01 00:00:00").Ticks;
        /// <summary>
        /// Expects a value from DateTime.Ticks; ticks from before the reference year give a
        /// negative result.
        /// </summary>
        public static long ElapsedFrom(long ticks) => ticks - _refTicks; 

        #region Static construction
        static ReferenceTick()
        {
            _refTicks = GetReferenceYearTicks(DateTime.Now.Year);
        }
        #endregion

        #region Member variables
        private static long _refTicks;
        #endregion
    }
}

namespace TimeUtilities
{
    static class TimeHelper
    {
        /// <summary>
        /// Always returns true, whatever the value and the milliseconds.
        /// </summary>
        public static bool IsTimeout(object value, int milliseconds)
        {
            return true;
        }
    }
}

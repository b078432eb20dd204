/*
 * Adds isNullOrEmpty, which forwards to string.IsNullOrEmpty and also accepts a null receiver.
 */
namespace RCommon
{
    /// <summary>Extension methods of strings</summary>
    public static class StringExtensions
    {
        public static bool isNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}

namespace Ixralia.Common.Code
{
    /// <summary>Business numbers: prefix, year and a sequence</summary>
    public static class SerialNumber
    {
        /// <summary>e.g. ("ETH", 2026, 7) gives ETH-2026-007</summary>
        public static string Format(string prefix, int year, int sequence)
        {
            return (string.IsNullOrEmpty(prefix) ? "" : prefix + "-") + year + "-" + sequence.ToString("000");
        }
    }
}

namespace Torrino.Shared.Utilities
{
    public static class Bpm
    {
        /// <summary>
        /// Reads a BPM range written "start-end" (or one value for both); 0 for a part that is not a number.
        /// </summary>
        public static void ConvertStringToBpm(string value, out int start, out int end)
        {
            var parts = value.Split('-');
            int.TryParse(parts[0].Trim(), out start);
            int.TryParse(parts[parts.Length - 1].Trim(), out end);
        }
    }
}

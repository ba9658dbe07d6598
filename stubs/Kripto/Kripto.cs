namespace GalriRo
{
    /// <summary>
    /// Stand-in for the program's string decoder. The real one hides the program's own strings
    /// from a reader; no decoder is written here, so the text passes through unchanged.
    /// </summary>
    public static class Kripto
    {
        public static string Decrypt(string text, string key)
        {
            return text;
        }
    }
}

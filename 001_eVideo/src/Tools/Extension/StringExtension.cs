namespace eVideo.Tools.Extension
{
    public static class StringExtension
    {
        public static bool IsNothing(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
        public static bool IsNumber(this string value)
        {

            return int.TryParse(value, out _);
        }
    }
}

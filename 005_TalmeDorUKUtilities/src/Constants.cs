namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Plain values shared by the layers.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The number zero.
        /// </summary>
        public const int ZERO = 0;
    }
}

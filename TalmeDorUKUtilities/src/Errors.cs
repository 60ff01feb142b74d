namespace TalmeDor.UK.Utilities.ErrorHandling
{
    /// <summary>
    /// Error handling helpers, imported with "using static" by the services.
    /// </summary>
    public static class Errors
    {
    }
}

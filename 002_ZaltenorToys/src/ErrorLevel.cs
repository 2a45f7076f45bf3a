namespace Zaltenor.Toys
{
    /// <summary>
    /// Severity of a traced or shown error.
    /// </summary>
    public enum ErrorLevel : int
    {
        Info     = 0,
        Warning  = 1,
        Error    = 2,
        Critical = 3,
        Low      = 4,
    }
}

namespace Zaltenor.Toys
{
    /// <summary>
    /// A function that SafeNoytifier calls on the GUI thread with the value it was queued with.
    /// </summary>
    public delegate void SafeNoytifierFunc(object value);
}

namespace Zaltenor.Toys
{
    /// <summary>
    /// Converts dropped data to one format; DropManager holds one converter per Format.
    /// </summary>
    public interface IDropConverter
    {
        string Format { get; }
        object Convert(DropData data);
    }
}

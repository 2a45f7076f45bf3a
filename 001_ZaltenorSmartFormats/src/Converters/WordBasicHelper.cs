namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// класс, получающий доступ к макросам Word Bassic
    /// </summary>
    public class WordBasicHelper
    {
    }
}

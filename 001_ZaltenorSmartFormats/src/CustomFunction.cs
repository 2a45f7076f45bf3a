namespace Zaltenor.SmartFormats
{
    //внутренний делегат, используется в интерфейсе и имеет наиболее общую сигнатуру
    public delegate object _CustomFunction(params object[] parameters);
}

namespace Contracts
{
    /// <summary>
    /// 无消息体的消息所用的契约
    /// </summary>
    internal class EmptyContract
    {
    }
}

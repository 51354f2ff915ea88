namespace Norvevik.Interfaces
{
    /// <summary>
    /// Norvevikのカスタムコントロールを表します。
    /// </summary>
    public interface INorvevikControl
    {
    }
}

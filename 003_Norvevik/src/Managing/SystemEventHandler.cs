namespace Norvevik.Managing
{
    /// <summary>
    /// システムメニューのイベント（メインフォームのNorvevikSystemEvent属性付きメソッド）です。
    /// </summary>
    public delegate void SystemEventHandler();
}

/// <summary>
/// One ad network as AdsManager drives it: registered under Name, asked by ad unit (zone) id.
/// </summary>
public interface IAdsPlatform
{
    string Name { get; }

    bool IsReady();
    bool IsReady(string placementId);

    void Show();
    void Show(string placement);

    void Load(string placementId);
}

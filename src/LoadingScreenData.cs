/// <summary>
/// The loading screen's entry in the misc configuration. The configuration may carry it, but the
/// game reads none of it yet, so it holds no settings.
/// </summary>
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class LoadingScreenData
{
}

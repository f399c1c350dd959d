/*
 * An ad provider that only declares per-platform Fyber config keys, availability flags and a
 * refresh delay; it overrides nothing, so it allows no ad type.
 */
using UnityEngine;

public class FyberManager : AdProvider
{

    static string m_fyberConfigKey_appKey_iOS = "FYBER_APP_ID_IOS";
    static string m_fyberConfigKey_appToken_iOS = "FYBER_APP_TOKEN_IOS";

    static string m_fyberConfigKey_appKey_android = "FYBER_APP_ID_ANDROID";
    static string m_fyberConfigKey_appToken_android = "FYBER_APP_TOKEN_ANDROID";

    bool m_hasIncentivised = false;
    bool m_hasInterstitial = false;

    float m_refreshDelay = 3.0f;
}

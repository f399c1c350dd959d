/*
 * Opens a prefilled support email when the FAQ button is clicked. The localized subject and body
 * are looked up by key, the body is prefixed with user id, currency balances, version, device
 * model and OS, and the result is handed to the platform as a mailto URL.
 */
using UnityEngine;

public class EmailSupportButtonController : MonoBehaviour {

    static string support_emailAddress = "support@gamestudio.example";
    static string support_emailSubject = "support_email_subject";
    static string support_emailContent = "support_email_body";

    [SerializeField] tk2dTextMesh m_titleText;
    [SerializeField] tk2dUIItem m_faqButton;

    bool m_buttonIsVisible = true;

    void Start() {
        SetVisible(true);

        m_faqButton.OnClick += HandleClick_FAQ;
    }

    void OnDestroy() {
        m_faqButton.OnClick -= HandleClick_FAQ;
    }

    void HandleClick_FAQ() {
        CreateSupportEmail();
    }

    void SetVisible(bool visible) {
        m_titleText.gameObject.SetActive(visible);
        if (m_faqButton != null) {
            m_faqButton.gameObject.SetActive(visible);
        }
        m_buttonIsVisible = visible;
    }

    private void CreateSupportEmail() {
        var subject = EscapeString(ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(support_emailSubject));
        var content = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(support_emailContent);

        // Placeholders are filled out of order: {5} is the hard currency balance, given last in
        // the argument list.
        string beginAdd = "U: {0} | Soft C: {1}\nHard C: {5}\n V: {2}\n D: {3} | OS: {4}\n\n";

        string devInfo = string.Format(beginAdd,
            SpitfireGameObject.Instance.GetUserId(),
            ZalviZo.Singleton<CurrencyManager>.Instance.GetCurrencyOwned(PurchaseCurrency.SoftCurrency),
            ZalviZo.Singleton<VersionNumber>.Instance.GetVersionString(),
            SystemInfo.deviceModel, SystemInfo.operatingSystem,
            ZalviZo.Singleton<CurrencyManager>.Instance.GetCurrencyOwned(PurchaseCurrency.HardCurrency)
        );

        var body = EscapeString(devInfo + content);

        Application.OpenURL("mailto:" + support_emailAddress +
                            "?subject=" + subject +
                            "&body=" + body);
    }

    public string EscapeString(string s)
    {
        // URL escaping writes spaces as '+', which a mailto URL does not read as a space, so they
        // become %20: "a b" turns into "a%20b".
        return WWW.EscapeURL(s).Replace("+", "%20");
    }

}

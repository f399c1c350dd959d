/*
 * Lists the string-message callbacks a canvas host delivers: payment completion, auth responses,
 * URL responses, and hiding or showing Unity.
 */
namespace Facebook.Unity
{
    internal interface ICanvasFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnPayComplete(string message);

        void OnFacebookAuthResponseChange(string message);

        void OnFacebookAuthResponse(string message);

        void OnUrlResponse(string message);

        void OnHideUnity(bool hide);
    }
}

/*
 * Button that asks Facebook friends for lives when clicked. Input is blocked for the whole flow, a
 * Facebook login is started first if needed, and the life request runs only if the player ends up
 * logged in.
 */
using System.Collections;
using Facebook.Unity;
using ZalviZo;
using UnityEngine;

public class AskFriendsForLivesButton : MonoBehaviour {

    [SerializeField] private tk2dUIItem m_uiItem;

    private void OnEnable() {
        m_uiItem.OnClick += AskForLives;
    }

    private void OnDisable() {
        m_uiItem.OnClick -= AskForLives;
    }

    private void AskForLives() {
        StartCoroutine( AskForLivesCo() );
    }

    private IEnumerator AskForLivesCo() {
        InputLayerInterface.Instance.DisableAllLayers();
        // If the login does not succeed, the check below skips the request and input is simply
        // re-enabled.
        if ( !FB.IsLoggedIn ) {
            ZalviZo.Singleton<UserManager>.Instance.DoFacebookLogIn();
            while ( ZalviZo.Singleton<UserManager>.Instance.IsBusy ) {
                yield return null;
            }
        }
        if ( FB.IsLoggedIn ) {
            yield return StartCoroutine( Singleton<LifeRequestManager>.Instance.RequestLives() );
        }
        InputLayerInterface.Instance.EnableAllLayers();
    }
}

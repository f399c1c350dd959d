/*
 * Refills the player's lives whenever the Parse state manager reports that a new user was created,
 * by subscribing to that event at Start.
 */
using UnityEngine;
using ZalviZo;
using Parse;

public class ReplenishLivesForNewUser : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        ParseStateManager.Instance.OnParseCreatedNewUser += HandleOnParseCreatedNewUser;
	}
	
    private void HandleOnParseCreatedNewUser()
    {
        SaveData.Instance.StatusModel.ReplenishLives(true);
    }
}

/*
 * Sends profile changes to the server. UpdateProfile puts only the supplied name and avatar index
 * into a dictionary. CommitProfile validates it, calls the updateProfile cloud function and, on
 * success, refreshes RemoteData before clearing IsBusy. The callback runs once at the end with the
 * outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using Parse;

public class TeamUpdateProfileController : ZalviZo.Singleton<TeamUpdateProfileController> {
	// ==========================================================================
	// ==========================================================================
	public bool IsBusy {
		get; private set;
	}
	
	// ==========================================================================
	// ==========================================================================
	public void UpdateProfileAsync(string newName, int? newAvatar, System.Action<bool> callback) {
		StartCoroutine(UpdateProfile(newName, newAvatar, callback));
	}
	
	public IEnumerator UpdateProfile(string newName, int? newAvatar, System.Action<bool> callback) {
		var updatedProfile = new Dictionary<string, object>();
		// An empty or null name and a null avatar are left out. So UpdateProfile(null, 3, cb)
		// sends only ProfileAvatarIndex 3, while UpdateProfile(null, null, cb) sends nothing and
		// fails validation.
		if (!string.IsNullOrEmpty(newName)) {
			updatedProfile.Add("ProfileName", newName);
		}
		if (newAvatar != null) {
			updatedProfile.Add("ProfileAvatarIndex", newAvatar.Value);
		}
		
		yield return StartCoroutine(CommitProfile(updatedProfile, callback));
	}
	
	// ==========================================================================
	// Commits the updatedProfile to the database as the user's profile, and
	// invokes a success callback if we've been successful.
	// ==========================================================================
	private IEnumerator CommitProfile(Dictionary<string, object> updatedProfile, System.Action<bool> successCallback) {
		var didSucceed = false;
		// Invalid input, or a commit already in progress, skips the server call and reports false.
		if (ValidateInput(updatedProfile) && !IsBusy) {
			IsBusy = true;

			var callWaiter = new ParseCloudCallWaiter<Dictionary<string, object>>("updateProfile", updatedProfile);
			while (!callWaiter.IsDone()) {
				yield return null;
			}
			
			didSucceed = !callWaiter.IsError();

			if (didSucceed) {
				// Update our RemoteModel to the latest (since we've just updated relevant values)
				yield return StartCoroutine(RemoteData.Instance.Refresh());
			}

			// Cleared only after RemoteData has refreshed, so ShowTeamScreenController, which
			// waits on this flag, sees the updated model.
			IsBusy = false;
		}
		
		successCallback(didSucceed);
	}
	
	// ==========================================================================
	// ==========================================================================
	private bool ValidateInput(Dictionary<string, object> updatedProfile) {
		// An empty dictionary fails; a ProfileName entry must also be a non-empty string.
		bool success = updatedProfile.Keys.Count > 0;
		
		if(updatedProfile.ContainsKey("ProfileName")) {
			var name = updatedProfile["ProfileName"];
			success &= name is string && !string.IsNullOrEmpty((string)name);
		}
		
		if (!success) {
			DebugLog.LogWarning("[TeamUpdateProfileController] Invalid data with which to update profile.");
		}
		
		return success;
	}
}

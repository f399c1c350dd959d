/*
 * On Parse logout, detaches the local save models from their stored object ids, refreshes the
 * current user from the server and clears its last-synchronised-device field. The handler is a
 * coroutine, so it runs only as far as the code raising the logout event iterates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using Parse;
using ZalviZo;

public class ParseLogOutHandler : MonoBehaviour
{
    private void Start()
    {
        ParseStateManager.Instance.OnParseLoggedOut += HandleLogOut;
    }

    private IEnumerator HandleLogOut()
    {
        if (ParseUser.CurrentUser != null)
        {
            // reset save data model ids
            SaveData.Instance.BoostModel.ObjectId = null;
            SaveData.Instance.StatusModel.ObjectId = null;
            SaveData.Instance.ProgressModel.ObjectId = null;
            SaveData.Instance.TutorialProgressModel.ObjectId = null;

            bool fetched = false;
            ParseUser.CurrentUser.FetchAsync().ContinueWith(
                (Task<ParseUser> task) =>
                {
                    ParseRequestCounter.RegisterRequest(task, "[ParseLogOutHandler] FetchAsync");
                    // ContinueWith runs whether the fetch succeeds or fails, so the frame-by-frame
                    // wait below always ends once the task completes.
                    fetched = true;
                });
            while (!fetched)
            {
                yield return null;
            }

            // forget last synced device
            if (ParseUser.CurrentUser.ContainsKey("lastDeviceSynchronised"))
            {
                // The save only runs when the key exists, and the coroutine waits for it the same
                // way before finishing.
                ParseUser.CurrentUser["lastDeviceSynchronised"] = null;
                bool saveComplete = false;
                ParseUser.CurrentUser.SaveAsync().ContinueWith(
                    (Task task) =>
                    {
                        ParseRequestCounter.RegisterRequest(task, "[ParseLogOutHandler] SaveAsync");
                        saveComplete = true;
                    });
                while (!saveComplete)
                {
                    yield return null;
                }
            }
        }
    }
}

/*
 * Checks and requests Android runtime permissions through a Java helper class, sending the
 * permission strings as a JSON array. GrantPermission stores the caller's callback under a key
 * made from the sorted permission strings and then starts the native request. The reply arrives in
 * OnPermissionResponse as a JSON object mapping permission strings to booleans. That method
 * rebuilds the same key from the reply, then invokes and removes the matching callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AndroidPermissions : MonoBehaviour
{
    public enum Permission
    {
        WRITE_EXTERNAL_STORAGE,
        READ_EXTERNAL_STORAGE,
        GET_ACCOUNTS,
    }

    /// <summary>
    /// Indexed by the Permission enum's integer value, so the two must keep the same order.
    /// </summary>
    static string[] s_permissionIds = new string[]
    {
        "android.permission.WRITE_EXTERNAL_STORAGE",
        "android.permission.READ_EXTERNAL_STORAGE",
        "android.permission.GET_ACCOUNTS",
    };

    static AndroidPermissions s_instance;

    public static AndroidPermissions Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (AndroidPermissions)FindObjectOfType(typeof(AndroidPermissions));
                return s_instance;
            }
            else
            {
                return s_instance;
            }
        }
    }

    /// <summary>
    /// Maps a sorted, concatenated permission-string key to the callback waiting for that set. A
    /// second request for the same set before a reply arrives overwrites the earlier callback.
    /// </summary>
    private Dictionary<string, Action<Dictionary<Permission, bool>>> m_callbackDictionary = new Dictionary<string, Action<Dictionary<Permission, bool>>>();

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        // Once Start has run, Instance returns this object without searching.
        s_instance = this;
    }

    public void GrantPermission(Permission[] permissions, Action<Dictionary<Permission, bool>> successCallback)
    {
        Debug.Log("GrantPermission");
        // Both [READ, WRITE] and [WRITE, READ] give the key
        // "android.permission.READ_EXTERNAL_STORAGE" +
        // "android.permission.WRITE_EXTERNAL_STORAGE", so request order does not matter.
        string callbackReference = GetCallbackReference(permissions);
        m_callbackDictionary[callbackReference] = successCallback;

        using (var agent = new AndroidJavaClass("se.meldenix.androidplugin.PermissionGranter"))
        {
            string nativePermissionsJson = GetPermissionArrayJSON(permissions);
            Debug.Log("nativePermissionsJson: " + nativePermissionsJson);
            agent.CallStatic("grantPermissions", nativePermissionsJson);
        }
    }

    public bool HasPermission(Permission[] permissions)
    {
        using (var agent = new AndroidJavaClass("se.meldenix.androidplugin.PermissionGranter"))
        {
            string nativePermissionsJson = GetPermissionArrayJSON(permissions);
            return agent.CallStatic<bool>("hasPermissions", nativePermissionsJson);
        }
    }

    private string GetCallbackReference(Permission[] permissions)
    {
        var permissionIds = new List<string>();
        foreach (Permission permission in permissions)
        {
            permissionIds.Add(s_permissionIds[(int)permission]);
        }
        return GetCallbackReference(permissionIds.ToArray());
    }

    private string GetCallbackReference(string[] permissionIds)
    {
        // Sorts the array in place; both callers pass freshly built arrays, so no caller data is
        // reordered.
        Array.Sort(permissionIds);
        string reference = string.Empty;
        foreach (string permissionId in permissionIds)
        {
            reference += permissionId;
        }
        return reference;
    }

    private string GetPermissionArrayJSON(Permission[] permissions)
    {
        var permissionIds = new List<string>();
        foreach (Permission permission in permissions)
        {
            permissionIds.Add(s_permissionIds[(int)permission]);
        }
        // For example, [GET_ACCOUNTS] serializes to ["android.permission.GET_ACCOUNTS"].
        return JsonConvert.SerializeObject(permissionIds);
    }

    private void OnPermissionResponse(string permissionIdsJson)
    {
        var results = JsonConvert.DeserializeObject<Dictionary<string, bool>>(permissionIdsJson);
        // Matches a stored callback only if the reply holds exactly the requested permission
        // strings. Otherwise no callback runs and the entry stays in the dictionary.
        string callbackReference = GetCallbackReference(results.Keys.ToArray());
        var managedResults = new Dictionary<Permission, bool>();
        foreach (string permissionId in results.Keys)
        {
            int index = Array.IndexOf(s_permissionIds, permissionId);
            // Strings not found in s_permissionIds are left out of the results, but they were
            // still part of the lookup key.
            if (index > -1)
            {
                Permission permission = (Permission)index;
                managedResults.Add(permission, results[permissionId]);
            }
        }
        Action<Dictionary<Permission, bool>> callback;
        if (m_callbackDictionary.TryGetValue(callbackReference, out callback))
        {
            if (callback != null)
            {
                callback(managedResults);
            }
            // Removed after the lookup, so each stored callback runs at most once.
            m_callbackDictionary.Remove(callbackReference);
        }
    }
}

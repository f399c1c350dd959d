using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// Builds a Graph API object-creation request and posts it with WWW to graph.facebook.com using
    /// the current access token. The request carries a title, a type under a game namespace, an
    /// owner id, and an optional description, URL and extra data. SaveObject yields until the
    /// request finishes, then reports the response text or the error to an optional callback.
    /// </summary>
    public class FacebookObject
    {
        private string m_title;
        private string m_objectType;
        private string m_gameNamespace;
        private string m_ownedBy;
        private Dictionary<string, object> m_additionalData;

        public FacebookObject(string objectType, string gameNamespace, string ownerID, string title)
        {
            m_title = title;
            m_ownedBy = ownerID;
            // The type of game object this will be. E.g dish / drink / food etc.
            // This needs to correspond to an app which has registered these types with facebook.
            m_objectType = objectType;
            // What is the facebook namespace for our game
            m_gameNamespace = gameNamespace;

            m_additionalData = new Dictionary<string, object>();
        }

        /// <summary>
        /// Stores nothing from jsonData, so every field keeps its default and m_additionalData
        /// stays null.
        /// </summary>
        public FacebookObject(string jsonData)
        {
        }

        public string ObjectDescription
        {
            get;
            set;
        }

        public string LinkToURL
        {
            get;
            set;
        }

        public void AddData(string key, object data)
        {
            // Dictionary.Add throws if the key was already added.
            m_additionalData.Add(key, data);
        }

        public IEnumerator SaveObject(Action<string, string> callback = null)
        {
            // Supplying a form makes WWW send a POST.
            WWW objectCreationRequest = new WWW(GetURL(), GetWebForm());

            while (!objectCreationRequest.isDone)
            {
                yield return null;
            }

            if (callback != null)
            {
                bool didError = !String.IsNullOrEmpty(objectCreationRequest.error);
                // On error the callback gets an empty string plus the error; otherwise it gets the
                // response text plus the empty or null error.
                callback(didError ? String.Empty : objectCreationRequest.text, objectCreationRequest.error);
            }
        }

        private string GetURL()
        {
            return "https://graph.facebook.com/" + m_ownedBy + "/objects/" + m_gameNamespace + ":" +  m_objectType;
        }

        private WWWForm GetWebForm()
        {
            WWWForm wwwForm = new WWWForm();
            // Reads the token when the form is built, so a user must be logged in by then.
            wwwForm.AddField("access_token", AccessToken.CurrentAccessToken.TokenString);
            string privacy = GetPrivacyJSON();
            // GetPrivacyJSON returns null, so this field is never added.
            if (!String.IsNullOrEmpty(privacy))
            {
                wwwForm.AddField("privacy", GetPrivacyJSON());
            }
            string objectJSON = GetObjectJSON();
            if (!String.IsNullOrEmpty(objectJSON))
            {
                wwwForm.AddField("object", objectJSON);
            }
            return wwwForm;
        }

        private string GetObjectJSON()
        {
            Dictionary<string, object> objectDatas = new Dictionary<string, object>();
            if (!String.IsNullOrEmpty(m_title))
            {
                objectDatas.Add("title", m_title);
            }
            if (!String.IsNullOrEmpty(LinkToURL))
            {
                objectDatas.Add("url", LinkToURL);
            }
            if (!String.IsNullOrEmpty(ObjectDescription))
            {
                objectDatas.Add("description", ObjectDescription);
            }
            if (m_additionalData != null && m_additionalData.Keys.Count > 0)
            {
                // Extra data is nested as one dictionary under the "data" key.
                objectDatas.Add("data", m_additionalData );
            }

            // With nothing set this returns null, and the form then omits the "object" field.
            if (objectDatas.Keys.Count > 0)
            {
                return JsonConvert.SerializeObject(objectDatas);
            }

            return null; 
        }

        private string GetPrivacyJSON()
        {
            return null;
        }

        public override string ToString()
        {
            return string.Format("[FacebookUserObject: URL:{0}, AccessToken:{1}, ObjectJSON:{2}, PrivacyJSON:{3}]", GetURL(), AccessToken.CurrentAccessToken.TokenString, GetObjectJSON(), GetPrivacyJSON());
        }
    }
}

/*
 * Represents one entry in the invitable-friends list. It holds a friend's name and invite token,
 * displays the name, toggles a selected marker, and can download a profile picture into its
 * renderer. Setup must run before DownloadProfilePicture, which reads the URL that Setup stores.
 */
using System;
using System.Collections;
using UnityEngine;

public class InvitableFriendItem : MonoBehaviour
{
    [SerializeField]
    tk2dUIItem m_uiItem;

    [SerializeField]
    tk2dTextMesh m_friendNameTextMesh;

    [SerializeField]
    GameObject m_selectedHierarchy;

    [SerializeField]
    MeshRenderer m_renderer;

    public string Name
    {
        get;
        private set;
    }

    public string InviteToken
    {
        get;
        private set;
    }

    public bool Selected
    {
        get;
        private set;
    }

    private Texture2D m_texture;
    private string m_profilePictureUrl;

    public void Setup(string friendName, string inviteToken, string textureUrl, Action<InvitableFriendItem> onToggleCallback)
    {
        m_profilePictureUrl = textureUrl;
        Name = friendName;
        InviteToken = inviteToken;
        // Each call adds a click listener and none is removed here, so on each click the callback
        // runs once for every Setup call made on the item.
        m_uiItem.OnClick += () => { onToggleCallback(this); };

        m_friendNameTextMesh.text = Name;
    }

    public IEnumerator DownloadProfilePicture()
    {
        if (!string.IsNullOrEmpty(m_profilePictureUrl))
        {
            // A null or empty URL skips the download and leaves the current texture.
            WWW downloader = new WWW(m_profilePictureUrl);
            yield return downloader;
            // On an error the material keeps whatever texture it already had.
            if (downloader.isDone && string.IsNullOrEmpty(downloader.error))
            {
                m_texture = downloader.texture;
                // Reading Renderer.material gives this renderer its own material instance, so
                // other renderers sharing the material are not changed.
                m_renderer.material.mainTexture = m_texture;
            }
        }
    }

    public void ToggleSelected()
    {
        // Selected starts false, and Start hides the marker to match that state.
        Selected = !Selected;
        m_selectedHierarchy.SetActive(Selected);
    }

    void Start()
    {
        m_selectedHierarchy.SetActive(false);
    }

    void OnDestroy()
    {
        // The downloaded texture belongs to this item and is destroyed with it.
        if (m_texture != null)
        {
            Destroy(m_texture);
        }
    }
}

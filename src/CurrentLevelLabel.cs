/*
 * Shows a player's current level in a text mesh, rewritten every frame from StatusModel, which
 * callers set or which is re-read from saved data when the local-player flag is on.
 */
using UnityEngine;
using ZalviZo;
using LDResources.Save;

public class CurrentLevelLabel : MonoBehaviour
{
    [SerializeField]
    private bool m_useLocalPlayer;
    [SerializeField]
    private tk2dTextMesh m_textMesh;

    public PlayerStatusModel StatusModel { get; set; }

	// Use this for initialization
	void Start () 
    {
        if (m_textMesh == null)
        {
            m_textMesh = GetComponent<tk2dTextMesh>();
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_useLocalPlayer)
        {
            // While the flag is set, this overwrites any model assigned from outside on every
            // frame.
            StatusModel = Singleton<SaveData>.Instance.StatusModel;
        }

        if (StatusModel != null)
        {
            m_textMesh.text = StatusModel.CurrentLevel.ToString();
        }
	}
}

/*
 * Fills one leaderboard row with a player's picture, first name, formatted score and rank. For the
 * local player, the picture uses the Facebook profile's id, and only once that profile is
 * initialised. For friends, it uses the stored Facebook id. For example, a rankIndex of 0 shows
 * "1.", 1234567 shows with digit grouping as "1,234,567" in cultures that use commas, and "Ann
 * Lee" shows as "Ann". Each text mesh is committed after its text is set.
 */
using UnityEngine;
using ZalviZo;

public class HighScoreDisplayItem : MonoBehaviour 
{
	[SerializeField]
	private tk2dTextMesh m_scoreText = null;

	[SerializeField]
	private tk2dTextMesh m_rankText = null;

	[SerializeField]
	private tk2dTextMesh m_nameText = null;

	[SerializeField]
	private FacebookTextureQuadController m_facebookTextureSpriteController = null;

    public void SetUp(PlayerStatusModel player, long scoreValue, int rankIndex)
    {
        if (player == SaveData.Instance.StatusModel)
        {
            if (FacebookManager.Instance.HasInitialisedProfile()) 
            {
                m_facebookTextureSpriteController.SetUp(FacebookManager.Instance.Profile.ProfileData.RawId);
            }
        }
        else
        {
            m_facebookTextureSpriteController.SetUp(player.FacebookId);

            m_nameText.text = string.Empty;
        }
        
        m_scoreText.text = string.Format("{0:n0}", scoreValue);

        m_rankText.text = (rankIndex + 1).ToString() + ".";

        if(!string.IsNullOrEmpty(player.PlayerName))
        {
            m_nameText.text = player.PlayerName.Split(" ".ToCharArray())[0];
        }
        else
        {
            m_nameText.text = string.Empty;
        }

        m_scoreText.Commit();
        m_rankText.Commit();
        m_nameText.Commit();
    }
}

using UnityEngine;

/// <summary>
/// This class displays certain values in savedata to the player
/// so he can compare between different sets of it.
/// </summary>
public class SaveDataDisplayer : MonoBehaviour 
{
	#region Fields

	[SerializeField]
	private tk2dTextMesh m_levelLabel;

	[SerializeField]
	private tk2dTextMesh m_hardCurrencyLabel;

	[SerializeField]
	private tk2dTextMesh m_softCurrencyLabel;

	private PlayerStatusModel m_statusModel;
	private PlayerProgressModel m_progressModel;

	#endregion


	#region PublicMethods

	/// <summary>
	/// Shows the next level 1-based, e.g. a stored next level of 0 is shown as 1.
	/// </summary>
	public void SetUp(PlayerProgressModel progressModel, PlayerStatusModel statusModel)
	{
		m_levelLabel.text = (progressModel.GetNextLevelToComplete(null) + 1).ToString();;
		m_hardCurrencyLabel.text = statusModel.HardCurrency.ToString();
		m_softCurrencyLabel.text = statusModel.SoftCurrency.ToString();
	}

	#endregion
}

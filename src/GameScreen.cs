using System;
using UnityEngine;
using ZalviZo;

/// <summary>
/// The screen the board is played on. Each showing of it starts a round, so showing it raises
/// OnReset for the displays on it to clear what the last round left, and shows the targets of the
/// selected level's rule.
/// </summary>
public class GameScreen : UIScreen
{
    public event Action OnReset;

    [SerializeField]
    private GameModeDisplay m_gameModeDisplay;

    protected internal override void HandleShown()
    {
        base.HandleShown();
        m_gameModeDisplay.Initialise(SelectedLevel.Instance.Get().GetBoard().m_ruleData);
        if (OnReset != null)
        {
            OnReset();
        }
    }
}

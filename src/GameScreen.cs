using System;
using ZalviZo;

/// <summary>
/// The screen the board is played on. Each showing of it starts a round, so showing it raises
/// OnReset for the displays on it to clear what the last round left.
/// </summary>
public class GameScreen : UIScreen
{
    public event Action OnReset;

    protected internal override void HandleShown()
    {
        base.HandleShown();
        if (OnReset != null)
        {
            OnReset();
        }
    }
}

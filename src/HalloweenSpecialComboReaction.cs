/*
 * Handles a Halloween combo by choosing trick or treat, showing a spinner, then turning random
 * eligible board pieces into specials. ProcessCombo picks the outcome, records it in session data,
 * collects candidate spaces, starts the spinner and waits for SpawnSpecial. SpawnSpecial waits
 * until the spinner reports completion. Then, up to numToCreate times, it picks a candidate at
 * random without repeats and plays an effect. After 0.2 s it either replaces that space with a
 * rainbow piece (treat) or gives its piece a bomb modification (trick).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HalloweenSpecialComboReaction : ComboReaction
{    
    [SerializeField]
    private GameBoard m_gameBoard;

    [SerializeField]
    private GameObject m_fxPrefab = null;

    /// <summary>
    /// Chance that a combo is a treat. A roll below this value means treat, so 0 gives only tricks
    /// unless one is forced.
    /// </summary>
    [SerializeField]
    private float m_treatChance0To1 = 0;

    [SerializeField]
    private BehaviourModificationReference m_bombMod = null;
    /// <summary>
    /// The min and max are copied into the BoardTemplate.Range passed along with the bomb
    /// modification.
    /// </summary>
    [SerializeField]
    private int m_minBombRange = 0;
    [SerializeField]
    private int m_maxBombRange = 0;

    [SerializeField]
    private PieceTypeReference m_rainbowPiece = null;

    [SerializeField]
    private GameObject m_trickOrTreatSpinner = null;

	/// <summary>
	/// When set, the next ProcessCombo is a trick, and this is checked before s_forceNextTreat.
	/// Both flags are cleared by every combo whether or not they were used.
	/// </summary>
	public static bool s_forceNextTrick;
	public static bool s_forceNextTreat;

    private IEnumerator SpawnSpecial(bool isTreat, ComboHarvestable comboType, List<GameBoardSpace> potentials, int numToCreate, Transform vfxSource, GameObject newSpinner)
    {
        TrickOrTreatSpinner spinner = newSpinner.GetComponent<TrickOrTreatSpinner>();

        // If the spinner object has no TrickOrTreatSpinner component, spawning starts without
        // waiting.
        while (spinner != null && !spinner.IsAnimationComplete())
        {
            yield return null;
        }

        int numMade = 0;

        for (int i = 0; i < numToCreate; ++i)
        {
            // With fewer candidates than numToCreate the loop stops early. For example, 3
            // requested with 2 candidates makes 2.
            if (potentials.Count > 0)
            {
                int selectedIndex = Random.Range(0, potentials.Count);
                GameBoardSpace selected = potentials[selectedIndex];

                ZalviZo.Singleton<EffectHelper>.Instance.SpawnFX(m_fxPrefab, vfxSource, selected.transform, comboType.GetEffectColor(), 0.2f, EffectHelper.GameLayerType.UILayerNormal, 0);
                yield return new WaitForSeconds(0.2f);

                if (isTreat)
                {
                    m_gameBoard.ClearSpaceInstant(selected);

                    m_gameBoard.GetPieceCreator().CreatePiece(selected, m_rainbowPiece.Get(), Vector2.zero, false, false);
                    selected.GetActivePiece().Go3D(true);
                }
                else
                {
                    // A trick only modifies an existing piece. An empty space is still removed
                    // from the candidates and counted in numMade.
                    if (selected.GetActivePiece() != null)
                    {
                        BoardTemplate.Range range = new BoardTemplate.Range();
                        range.m_min = m_minBombRange;
                        range.m_max = m_maxBombRange;

                        selected.GetActivePiece().SetBehaviourModification(m_bombMod.Get(), range);
                        selected.GetActivePiece().Go3D(true);
                    }
                }

                // Removing the chosen space means no space is picked twice.
                potentials.RemoveAt(selectedIndex);
                ++numMade;
            }
            else
            {
                break;
            }
        }

        DebugLog.Log("made " + numMade + " specials!");
    }

    protected override IEnumerator ProcessCombo(ComboHarvestable comboType, UnityEngine.Transform effectsPosition)
    {
        int numToCreate = comboType.GetEffectiveness();

        DebugLog.Log("spawning " + numToCreate + " halloween pieces");

        GameObject newSpinner = Object.Instantiate(m_trickOrTreatSpinner);
        List<GameBoardSpace> potentials = new List<GameBoardSpace>();

        int width = ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().m_width;
        int height = ZalviZo.Singleton<SelectedLevel>.Instance.Get().GetBoard().m_height;

        // A forced trick wins over a forced treat. Otherwise the random roll against
        // m_treatChance0To1 decides.
        bool isTreat = (s_forceNextTrick) ? false : (s_forceNextTreat) ? true : Random.Range(0f, 1f) < m_treatChance0To1;

		s_forceNextTrick = false;
		s_forceNextTreat = false;

        if( isTreat )
        {
            ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddTreatCombo();
        }
        else
        {
            ZalviZo.Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddTrickCombo();
        }

        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                GameBoardSpace space = m_gameBoard.Get(x, y);
                // A space qualifies only when it holds a matchable piece with no piece or
                // behaviour modification and a type not created from a match, so existing specials
                // are left alone.
                if (space.IsFilled() && space.GetActivePiece().GetPieceType().Matchable() && space.GetPieceModification() == null
                    && space.GetActivePiece().GetBehaviourModification() == null && space.GetPieceType().GetPieceCreatedFromMatch() == null)
                {
                    potentials.Add(space);
                }
            }
        }

        TrickOrTreatSpinner spinner = newSpinner.GetComponent<TrickOrTreatSpinner>();
        spinner.Spin(isTreat);

        // Waiting here means the combo finishes only after the specials have been made.
        yield return StartCoroutine(SpawnSpecial(isTreat, comboType, potentials, numToCreate, effectsPosition, newSpinner));
    }

}

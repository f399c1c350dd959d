/*
 * Handles a special combo by running a weighted random spin. ProcessCombo picks one ChanceSetUp
 * entry, either by weight or from the static force fields, spawns a spinner that lands on one of
 * the entry's angles, and waits for it to finish. It then records the result in the level's
 * session data and runs one award coroutine: currency or lives, extra moves, rainbow pieces or
 * bomb modifications on random board spaces. The status bar is shown for the whole spin and award
 * and hidden afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;
using WingroveAudio;
public class SpecialComboReaction : ComboReaction
{
    /// <summary>
    /// When set, the next ProcessCombo uses s_forceNextSpinIndex instead of rolling; it is cleared
    /// after that combo's award, while the index is left as is.
    /// </summary>
    public static bool s_forceNextSpin;

    /// <summary>
    /// Also the fallback entry if the weighted roll selects nothing, for example when all weights
    /// are zero.
    /// </summary>
    public static int s_forceNextSpinIndex;

    [Serializable]
    public class ChanceSetUp
    {
        [SerializeField]
        public SpecialComboReaction.ChanceResult m_result;

        /// <summary>
        /// Amount passed to the award: currency, lives, moves or pieces to create.
        /// </summary>
        [SerializeField]
        public int m_numberGiven;

        /// <summary>
        /// Relative weight in the roll; an entry's chance is its weight over the sum of all
        /// weights.
        /// </summary>
        [SerializeField]
        public int m_chanceAmt;

        /// <summary>
        /// Audio event posted by the spinner when it stops; an empty value posts nothing.
        /// </summary>
        [SerializeField]
        public string m_resultAudioTrigger;

        /// <summary>
        /// Final spinner angles to choose from at random; an empty array lands at angle 0.
        /// </summary>
        [SerializeField]
        public float[] m_spinnerAngles;

        /// <summary>
        /// Index into the spinner's message objects shown when it stops; must be valid whenever the
        /// spinner has any.
        /// </summary>
        [SerializeField]
        public int m_messageObjectIndex;
    }

    public enum ChanceResult
    {
        Rainbows,
        MagicBeans,
        Gems,
        ExtraMoves,
        ExtraLives,
        Bombs
    }

    [SerializeField]
    private GameBoard m_gameBoard;

    [SerializeField]
    private GameObject m_fxPrefab;

    [SerializeField]
    private SpecialComboReaction.ChanceSetUp[] m_chanceSetUp;

    [SerializeField]
    private int m_minBombRange;

    [SerializeField]
    private int m_maxBombRange;

    [SerializeField]
    private PieceTypeReference m_rainbowPiece;

    [SerializeField]
    private BehaviourModificationReference m_bombBehaviourModificationReference;
    
    [SerializeField]
	private GameObject m_spinnerPrefab;
    
    [SerializeField]
    private Transform m_movesTarget;

    /// <summary>
    /// Spawns numMoves effects toward the moves display over about half a second, then grants one
    /// extra move at a time over another half second; with 4 moves each wait is 0.125 s.
    /// </summary>
    private IEnumerator IncrementMoves(ComboHarvestable comboType, int numMoves, Transform vfxSource)
    {
        for (int i = 0; i < numMoves; i++)
        {
            Singleton<EffectHelper>.Instance.SpawnFX(this.m_fxPrefab, vfxSource, this.m_movesTarget, comboType.GetEffectColor(), 0.5f, EffectHelper.GameLayerType.UILayerNormal, 0);
            yield return new WaitForSeconds(0.5f / (float)numMoves);
        }
        for (int j = 0; j < numMoves; j++)
        {
            Singleton<SessionData>.Instance.GetCurrentLevelSessionData().GiveExtraMoves(1);
            yield return new WaitForSeconds(0.5f / (float)numMoves);
        }
        yield break;
    }

    private IEnumerator DoAward(ComboHarvestable comboType, SpecialComboReaction.ChanceResult resultType, int amount, Transform vfxSource)
    {
        // Only Gems, MagicBeans and ExtraLives award anything here; every result still waits the
        // 0.75 s below.
        switch (resultType)
        {
            case SpecialComboReaction.ChanceResult.Gems:
                Singleton<CurrencyManager>.Instance.AwardCurrency(PurchaseCurrency.HardCurrency, amount, vfxSource);
                break;
            case SpecialComboReaction.ChanceResult.MagicBeans:
                Singleton<CurrencyManager>.Instance.AwardCurrency(PurchaseCurrency.SoftCurrency, amount, vfxSource);
                break;
            case SpecialComboReaction.ChanceResult.ExtraLives:
                Singleton<SaveData>.Instance.StatusModel.GiveLives(amount);
                break;
        }
        yield return new WaitForSeconds(0.75f);
        yield break;
    }

    /// <summary>
    /// Replaces up to numToCreate random plain pieces with rainbow pieces, one every 0.2 s, and
    /// stops early when no candidates remain.
    /// </summary>
    private IEnumerator SpawnRainbow(ComboHarvestable comboType, int numToCreate, Transform vfxSource)
    {
        List<GameBoardSpace> potentials = new List<GameBoardSpace>();
        // Board size comes from the selected level's board template, while spaces are read from
        // m_gameBoard.
        int width = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_width;
        int height = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_height;
        for (int y = 0; y < width; y++)
        {
            for (int y2 = 0; y2 < height; y2++)
            {
                GameBoardSpace gameBoardSpace = this.m_gameBoard.Get(y, y2);
                // Candidates are filled spaces with a matchable piece, no piece or behaviour
                // modification, and a piece type not created from a match.
                if (gameBoardSpace.IsFilled() && gameBoardSpace.GetActivePiece().GetPieceType().Matchable() && gameBoardSpace.GetPieceModification() == null && gameBoardSpace.GetActivePiece().GetBehaviourModification() == null && gameBoardSpace.GetPieceType().GetPieceCreatedFromMatch() == null)
                {
                    potentials.Add(gameBoardSpace);
                }
            }
        }
        int numMade = 0;
        for (int i = 0; i < numToCreate; i++)
        {
            if (potentials.Count > 0)
            {
                int selectedIndex = UnityEngine.Random.Range(0, potentials.Count);
                GameBoardSpace selected = potentials[selectedIndex];
                Singleton<EffectHelper>.Instance.SpawnFX(this.m_fxPrefab, vfxSource, selected.transform, comboType.GetEffectColor(), 0.2f, EffectHelper.GameLayerType.UILayerNormal, 0);
                yield return new WaitForSeconds(0.2f);
                // The space is cleared first so the new rainbow piece takes its place.
                this.m_gameBoard.ClearSpaceInstant(selected);
                this.m_gameBoard.GetPieceCreator().CreatePiece(selected, this.m_rainbowPiece.Get(), Vector2.zero, false, false);
                selected.GetActivePiece().Go3D(true);
                // Removed so no space is chosen twice.
                potentials.RemoveAt(selectedIndex);
                numMade++;
            }
            else
            {
                break;
            }
        }
        DebugLog.Log("made " + numMade + " specials!");
        yield break;
    }

    /// <summary>
    /// Like SpawnRainbow, but keeps the chosen pieces and gives them the bomb behaviour
    /// modification with a range built from the inspector fields.
    /// </summary>
    private IEnumerator SpawnBombs(ComboHarvestable comboType, int numToCreate, Transform vfxSource)
    {
        List<GameBoardSpace> potentials = new List<GameBoardSpace>();
        int width = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_width;
        int height = Singleton<SelectedLevel>.Instance.Get().GetBoard().m_height;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                GameBoardSpace gameBoardSpace = this.m_gameBoard.Get(x, y);
                if (gameBoardSpace.IsFilled() && gameBoardSpace.GetActivePiece().GetPieceType().Matchable() && gameBoardSpace.GetPieceModification() == null && gameBoardSpace.GetActivePiece().GetBehaviourModification() == null && gameBoardSpace.GetPieceType().GetPieceCreatedFromMatch() == null)
                {
                    potentials.Add(gameBoardSpace);
                }
            }
        }
        int numMade = 0;
        for (int i = 0; i < numToCreate; i++)
        {
            if (potentials.Count > 0)
            {
                int selectedIndex = UnityEngine.Random.Range(0, potentials.Count);
                GameBoardSpace selected = potentials[selectedIndex];
                Singleton<EffectHelper>.Instance.SpawnFX(this.m_fxPrefab, vfxSource, selected.transform, comboType.GetEffectColor(), 0.2f, EffectHelper.GameLayerType.UILayerNormal, 0);
                yield return new WaitForSeconds(0.2f);
                BoardTemplate.Range range = new BoardTemplate.Range();
                range.m_max = this.m_minBombRange;
                range.m_min = this.m_maxBombRange;
                selected.GetActivePiece().SetBehaviourModification(this.m_bombBehaviourModificationReference.Get(), range);
                potentials.RemoveAt(selectedIndex);
                numMade++;
            }
            else
            {
                break;
            }
        }
        DebugLog.Log("made " + numMade + " specials!");
        yield break;
    }

    protected override IEnumerator ProcessCombo(ComboHarvestable comboType, Transform effectsPosition)
    {
        int numToCreate = comboType.GetEffectiveness();
        GameObject newSpinner = UnityEngine.Object.Instantiate<GameObject>(this.m_spinnerPrefab);
        // Forced index, used unless the weighted roll below selects an entry.
        int selectedIndex = SpecialComboReaction.s_forceNextSpinIndex;
        if(!s_forceNextSpin)
        {
            int total = 0;
            for (int j = 0; j < this.m_chanceSetUp.Length; j++)
            {
                SpecialComboReaction.ChanceSetUp chanceSetUp = this.m_chanceSetUp[j];
                total += chanceSetUp.m_chanceAmt;
            }
            // Weighted roll: with weights 5, 3, 2 the total is 10; rand 6 passes 5 and falls below
            // 8, selecting entry 1.
            int rand = UnityEngine.Random.Range(0, total);
            int inc = 0;
            for (int k = 0; k < this.m_chanceSetUp.Length; k++)
            {
                SpecialComboReaction.ChanceSetUp chanceSetUp = this.m_chanceSetUp[k];
                inc += chanceSetUp.m_chanceAmt;
                if (rand < inc)
                {
                    selectedIndex = k;
                    break;
                }
            }
        }
        
        // Shows gems, beans and lives on the status bar with a fader for the spin and award; the
        // matching Hide runs at the end.
        Singleton<StatusBarDisplayer>.Instance.Show(StatusBarDisplayer.ShowType.Gems | StatusBarDisplayer.ShowType.Beans | StatusBarDisplayer.ShowType.Lives | StatusBarDisplayer.ShowType.BackgroundFader);

        SpecialComboReaction.ChanceSetUp selectedChance = m_chanceSetUp[selectedIndex];
        SpecialComboSpinner spinner = newSpinner.GetComponent<SpecialComboSpinner>();
        float ang = 0f;
        if (selectedChance.m_spinnerAngles.Length > 0)
        {
            // Random.Range with ints excludes the maximum, so any listed angle can be chosen.
            ang = (float)(selectedChance.m_spinnerAngles[UnityEngine.Random.Range(0, selectedChance.m_spinnerAngles.Length)]);
        }

        spinner.Spin(ang, selectedChance.m_resultAudioTrigger, selectedChance.m_messageObjectIndex);

        // The spinner flags completion before its closing animation and self-destruction, so the
        // award can start while it animates out; the null check covers it being destroyed already.
        while (spinner != null && !spinner.IsAnimationComplete())
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);

        UnityEngine.Debug.Log("WINTER COMBO: " + selectedChance.m_result + " x" + selectedChance.m_numberGiven);

        // The result is recorded before the award runs.
        Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddEventCombo(selectedChance.m_result, selectedChance.m_numberGiven);

        switch (selectedChance.m_result)
        {
            case SpecialComboReaction.ChanceResult.MagicBeans:
            case SpecialComboReaction.ChanceResult.Gems:
            case SpecialComboReaction.ChanceResult.ExtraLives:
                yield return StartCoroutine(DoAward(comboType, selectedChance.m_result, selectedChance.m_numberGiven, effectsPosition));
                break;
            case SpecialComboReaction.ChanceResult.ExtraMoves:
                yield return StartCoroutine(IncrementMoves(comboType, selectedChance.m_numberGiven, effectsPosition));
                break;
            case SpecialComboReaction.ChanceResult.Rainbows:
                yield return StartCoroutine(SpawnRainbow(comboType, selectedChance.m_numberGiven, effectsPosition));
                break;
            case SpecialComboReaction.ChanceResult.Bombs:
                yield return StartCoroutine(SpawnBombs(comboType, selectedChance.m_numberGiven, effectsPosition));
                break;

        }
        s_forceNextSpin = false;

        Singleton<StatusBarDisplayer>.Instance.Hide(StatusBarDisplayer.ShowType.Gems | StatusBarDisplayer.ShowType.Beans | StatusBarDisplayer.ShowType.Lives | StatusBarDisplayer.ShowType.BackgroundFader);
    }
}

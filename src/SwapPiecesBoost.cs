/*
 * Runs an in-game boost that swaps any two swappable, non-invincible pieces. Activate shows the
 * prompt and puts the boost controller into first-space selection. HandleSpaceSelected takes a
 * first tap, which it highlights, and a different second tap, then starts SwapPieces. SwapPieces
 * records the use, swaps, and clears matched lines cascade by cascade until none remain, then
 * gives the board back. Cancel and TearDown hide the prompt and highlight and reset the selection
 * state.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ZalviZo;

public class SwapPiecesBoost : InGameBoost 
{
	[SerializeField]
	private GameBoard m_board;
	
	[SerializeField]
	private SearchTools m_searchTools;
	
	[SerializeField]
	private GameObject m_messageHierarchy;
	
	[SerializeField]
	private tk2dTextMesh m_messageText;
	
	[SerializeField]
	private string m_firstPieceMessageId;
	
	[SerializeField]
	private string m_secondPieceMessageId;
	
	[SerializeField]
	private GameObject m_highlightPiecePrefab;
	
	[SerializeField]
	private GameObject m_characterHierarchy;
	
	/// <summary>
	/// Created in Activate, so HandleSpaceSelected must not run before Activate.
	/// </summary>
	private List<GameBoardSpace> m_selectedSpaces;
	
	private GameObject m_spawnedHighlight;
	
	/// <summary>
	/// EvaluateLinesFast refills this list by reference on each cascade; an empty list means no
	/// lines are left.
	/// </summary>
	private List<List<GameBoardSpace>> m_reusableIslandList = new List<List<GameBoardSpace>>();
	
	public override void Activate()
	{
		// The prompt stays hidden while a board tutorial runs.
		if(m_messageHierarchy != null && !Singleton<BoardTutorialRunner>.Instance.GetIsTutorialRunning())
		{
			m_messageHierarchy.CustomActivate(true);
		}
		
		if(m_messageText != null && !Singleton<BoardTutorialRunner>.Instance.GetIsTutorialRunning())
		{
			m_messageText.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_firstPieceMessageId);
		}
		
		m_characterHierarchy.CustomActivate(true);

		m_selectedSpaces = new List<GameBoardSpace>();
		
		Singleton<InGameBoostController>.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.SelectingFirstSpace);
		
		m_board.StopHints();
	}
	
	public override void HandleSpaceSelected(GameBoardSpace selectedSpace)
	{
		if(selectedSpace != null && selectedSpace.GetActivePiece() != null)
		{
			bool isValid = selectedSpace.GetActivePiece().IsSwappable() && !selectedSpace.GetPieceType().IsInvincible();
			
			if(isValid)
			{
				if(m_selectedSpaces.Count == 0)
				{				
					Singleton<InGameBoostController>.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.FirstSpaceSelected);
				
					Singleton<InGameBoostController>.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.SelectingSecondSpace);
					
					m_messageText.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_secondPieceMessageId);
					
					m_selectedSpaces.Add(selectedSpace);
					
					m_spawnedHighlight = Singleton<PoolManager>.Instance.GetFromPool(m_highlightPiecePrefab);
					m_spawnedHighlight.transform.parent = selectedSpace.transform.parent;
					
					m_spawnedHighlight.transform.position = selectedSpace.transform.position;
					
					m_spawnedHighlight.transform.localScale = Vector3.one;
					
					// PLAY BOOSTER STEP 1 SFX //
					WingroveAudio.WingroveRoot.Instance.PostEvent("SWAPSY_01");
				}
				else if(m_selectedSpaces.Count == 1 && selectedSpace != m_selectedSpaces[0])
				{
					if(m_spawnedHighlight != null)
					{
						Singleton<PoolManager>.Instance.ReturnToPool(m_spawnedHighlight);
					}
					
					Singleton<InGameBoostController>.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.SecondSpaceSelected);
					
					m_selectedSpaces.Add(selectedSpace);
					
					// PLAY BOOSTER STEP 2 SFX //
					WingroveAudio.WingroveRoot.Instance.PostEvent("SWAPSY_02");
					
					StartCoroutine(SwapPieces());
				}
			}
		}
	}
	
	private IEnumerator SwapPieces()
	{
		m_characterHierarchy.CustomActivate(false);
		
		// Reads the recharge flag before it is cleared further down, so the session records
		// whether this use was a recharged one.
		Singleton<SessionData>.Instance.GetCurrentLevelSessionData().AddBoostUsed(BoostType.SwapPieces, Singleton<SaveData>.Instance.BoostModel.SwapPieceBoostWasRecharged);

		// The board stays non-interactive until every cascade has resolved.
		m_board.SetInteractive(false);	
		m_messageText.text = string.Empty;
		m_messageHierarchy.CustomActivate(false);		
		m_board.Swap(m_selectedSpaces[0].GetX(), m_selectedSpaces[0].GetY(), m_selectedSpaces[1].GetX(), m_selectedSpaces[1].GetY(), true, false, true, true, true);
		
		Singleton<InGameBoostController>.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.NotSelectingSpace);
		
		// The boost is reported complete and the recharge flag saved before the cascades play out.
		Singleton<InGameBoostController>.Instance.BoostComplete();
		
		// Set the boost recharge to false since it has been used now.
		Singleton<SaveData>.Instance.BoostModel.SwapPieceBoostWasRecharged = false;
		Singleton<SaveData>.Instance.SaveModels(SaveData.SaveType.LocalOnly);
		
		yield return StartCoroutine(m_board.WaitForFinished());
		
		yield return StartCoroutine(m_board.DoPostDrop(new GameBoard.PostDropResult()));
		
		yield return StartCoroutine(m_board.WaitForFinished());
		
		// Each pass clears the lines found so far, passing the swapped coordinates and the cascade
		// depth. When no lines remain, the final board processes run and the loop ends.
		for(int cascades = 0; true; cascades++)
		{
			m_searchTools.EvaluateLinesFast(ref m_reusableIslandList);

			if(m_reusableIslandList.Count == 0)
			{
				yield return StartCoroutine(m_board.DoProcesses());
				
				break;
			}

			yield return StartCoroutine(m_board.ClearIslandsDoProcesses(m_reusableIslandList, m_selectedSpaces[0].GetX(), m_selectedSpaces[0].GetY(), m_selectedSpaces[1].GetX(), m_selectedSpaces[1].GetY(), cascades));
				
			yield return StartCoroutine(m_board.WaitForFinished());
		}
		
		// Input, post-move handling, the shuffle check, the loss check and hints run only after
		// the board has settled.
		m_board.SetInteractive(true);
		
		m_board.OnPostMove();
		
		m_board.DoPanicShuffle();		
		m_board.CheckIfRoundLost();
		
		m_board.ShowHints();
		
		// We're done with this boost!
		yield break;
	}
	
	public override void TearDown()
	{
		// Coroutines stop first, so a swap in progress does not continue after Cancel resets the
		// selection state.
		StopAllCoroutines();
		
		Cancel();
	}
	
	public override void Cancel()
	{	
		if(m_spawnedHighlight != null)
		{
			Singleton<PoolManager>.Instance.ReturnToPool(m_spawnedHighlight);
		}
		
		m_characterHierarchy.CustomActivate(false);
		
		if(m_messageText != null)
		{
			m_messageText.text = string.Empty;		
			m_messageHierarchy.CustomActivate(false);
		}
		
		Singleton<InGameBoostController>.Instance.SetSpaceSelectionState(InGameBoostController.SpaceSelectionStates.NotSelectingSpace);
		
		// The list is null if Activate never ran.
		if(m_selectedSpaces != null)
		{
			m_selectedSpaces.Clear();
		}
		
		m_board.ShowHints();
	}
}

using System;
using ZalviZo;
using UnityEngine;

/// <summary>
/// corresponds to one area in the overview map
/// it manages which boards we should be displaying on which corresponding level nodes in the map view
/// </summary>
public class MapTemplate : ScriptableObject {
	[SerializeField]
	public BoardTemplate[] m_boardTemplates;
	[SerializeField]
	public MapTemplateLockCondition[] m_lockConditions;

	public BoardTemplate GetBoardForLevelIndex( int levelIndex ) {
		// An index past the end returns null. A negative index is not guarded and would throw.
		if( m_boardTemplates.Length > levelIndex ) {
			BoardTemplate template = m_boardTemplates[ levelIndex ];

			if( template != null ) {
				// A same-named template from an asset bundle takes precedence over the serialized
				// one.
				BoardTemplate update = AssetVersionCatalogue.Instance.LoadFromAssetBundles( template.name ) as BoardTemplate;

				if( update != null ) {
					DebugLog.Log( "[LevelReference] Found an updated version of " + template.name );
					return update;
				}
				return template;
			}

			return null;
		}

		return null;
	}

	public int TotalNumberOfLevels() {
		return m_boardTemplates.Length;
	}
	
	/// <summary>
	/// This is an ordinal-style string sort, so "10" sorts before "2" unless names are zero-padded.
	/// </summary>
	public void SortLevels() {
		Array.Sort<BoardTemplate>( m_boardTemplates, ( BoardTemplate a, BoardTemplate b ) => a.name.CompareTo( b.name ) );
	}
}

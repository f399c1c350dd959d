/*
 * Collects log messages delivered through the DebugLogDelegator's OnLog event into a fixed-size
 * ring of display lines, and draws them with Unity's immediate-mode GUI as either a small CONSOLE
 * button or a scrolling window. Log writes into the ring and raises a severity state (Clear,
 * Warning, Error). That state colours the button until CLOSE resets it, and errors and exceptions
 * can also open the window. The component stays enabled only if the build config allows it, or,
 * checked once, if the logged-in Facebook user id is in DebugData.SuperFacebookIds. OnEnable and
 * OnDisable tie the log subscription to the enabled flag.
 */
using UnityEngine;
using System.Linq;
using Facebook.Unity;
using ZalviZo;

/// <summary>
/// HOW TO USE:
/// - put this script on your Camera
/// - keep the 'line amount' sufficiently high to hold your Logs.
/// - build on iOS or Android :)
/// </summary>
public class ConsoleWindow : MonoBehaviour {
	// Singleton
	private static ConsoleWindow Instance = null;
	
	/// <summary>
	/// Ring buffer of display lines; the visible range runs from m_firstLine up to but not
	/// including m_currentLine, so it holds at most Length - 1 entries.
	/// </summary>
	[SerializeField][HideInInspector] private Line[] m_line;

	/// <summary>
	/// Index of the oldest kept line; it advances whenever a write catches up with it, dropping
	/// that line.
	/// </summary>
	[SerializeField][HideInInspector] private int m_firstLine;
	/// <summary>
	/// Slot that the next line is written into.
	/// </summary>
	[SerializeField][HideInInspector] private int m_currentLine;
	
	/// <summary>
	/// Capacity passed to SetLogSize in Awake; every message takes one slot per text line, and
	/// errors also take a header slot plus one slot per stack line.
	/// </summary>
	[SerializeField] private int m_logSize = 256;

	/// <summary>
	/// When true, LogType.Error also opens the window; exceptions open it regardless of this flag.
	/// </summary>
	[SerializeField] private bool m_openOnError = false;
	
	private Vector2 m_scrollPosition = Vector2.zero;
	/// <summary>
	/// Content size measured on the previous OnGUI pass, used as the scroll view's content rect and
	/// to decide auto-scrolling.
	/// </summary>
	private Vector2 m_textSize = Vector2.zero;

	private bool m_minimized = true;

	// logging object visual positioning
	// note: the width/height should add up to a total of m_screenRelativeSize below for optimal displaying
	private static Vector2 m_screenPosition = new Vector2(0.025f, 0.15f); // relative to the screen size
	/// <summary>
	/// Static initializers run in textual order, so m_screenPosition is already set here; the
	/// result is (0.95, 0.75) of the screen.
	/// </summary>
	private static Vector2 m_screenSize = new Vector2(0.975f - m_screenPosition.x, 0.9f - m_screenPosition.y); // relative to the screen size

	[SerializeField]
	private GameObject m_backgroundTint;

    private GUIStyle m_buttonConsoleStyle;
	private GUIStyle m_buttonNormal;
	private GUIStyle m_buttonWarning;
	private GUIStyle m_buttonError;
	/// <summary>
	/// When true, the minimized CONSOLE button is drawn with zero alpha but still responds to
	/// clicks.
	/// </summary>
	private bool m_invisibleDebugButtons = false;

	private enum ConsoleState
	{
		Clear,
		Warning,
		Error
	}

	/// <summary>
	/// Log only raises this from Clear to Warning to Error; only the CLOSE button sets it back to
	/// Clear.
	/// </summary>
	private ConsoleState m_consoleState = ConsoleState.Clear;

	[System.Serializable]
	private class Line
	{
		public LogType type;
		public string stack;
		public string log;
		public Color color;
		public int pixelWidth;
	}

	private bool m_hasCheckedLogin = false;

	private void Awake()
	{
		// Keeps a single instance; Destroy(this) removes only this component, and the return stops
		// Instance from being overwritten.
		if (Instance != null)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		SetLogSize (m_logSize);
	}

	private void Start()
	{
		// Awake and OnEnable have already run, so disabling here triggers OnDisable, which removes
		// the OnLog subscription made in OnEnable.
		if (!ZalviZo.Singleton<BuildConfig>.Instance.GetIsConsoleEnabled())
		{
			this.enabled = false;
		}

		HandleFacebookLogInStateChanged(false);// if we get initialised after FB SDK we will miss this event
		ZalviZo.Singleton<ZalviZo.FacebookManager>.Instance.OnLogInStateChanged += HandleFacebookLogInStateChanged;
	}

	private void HandleFacebookLogInStateChanged( bool loggedIn )
	{
		// The loggedIn argument is ignored and FB.IsLoggedIn is read directly; the id check runs
		// at most once and only while the console is disabled.
		if( !this.enabled && FB.IsLoggedIn && !m_hasCheckedLogin )
		{
			if( DebugData.SuperFacebookIds.Contains(AccessToken.CurrentAccessToken.UserId) )
			{
				this.enabled = true;
			}

			m_hasCheckedLogin = true;
		}
	}

	private void OnEnable()
	{
		ZalviZo.Singleton<ZalviZo.DebugLogDelegator>.Instance.OnLog += Log;
	}

	private void OnDisable()
	{
		if( ZalviZo.Singleton<ZalviZo.DebugLogDelegator>.Instance != null ) {
			ZalviZo.Singleton<ZalviZo.DebugLogDelegator> .Instance.OnLog -= Log;
		}
	}

	/// <summary>
	/// Replaces the buffer with newSize blank white lines and resets both indices, discarding all
	/// history; Clear calls this with the current length.
	/// </summary>
	public void SetLogSize( int newSize )
	{
		m_currentLine = 0;
		m_firstLine = 0;
		m_line = new Line[ newSize ];
		
		for( int i = 0; i < m_line.Length; ++i )
		{
			m_line[i] = new Line();
			m_line[i].type = LogType.Log;
			m_line[i].stack = string.Empty;
			m_line[i].log = string.Empty;
			m_line[i].color = Color.white;
			m_line[i].pixelWidth = 0;
		}
	}

	public void Clear()
	{
		SetLogSize( m_line.Length );
	}

	/// <summary>
	/// Error and Exception lines are red, Warning yellow, others white. Each '\n'-separated piece
	/// of the message takes one slot, and errors and exceptions then add a "Call stack:" line and
	/// one slot per stack line. Example: error "a\nb" with stack "x\ny" writes a, b, Call stack:,
	/// x, y.
	/// </summary>
	private void Log( string log, string stack, LogType type)
	{
		Color typeColor = Color.white;

		if( type == LogType.Error )
		{
			typeColor = Color.red;
			if( m_openOnError)
			{
				ShowConsoleWindow(true);
			}
		}
		else if( type == LogType.Exception )
		{
			typeColor = Color.red;
			ShowConsoleWindow(true);
		}
		else if( type == LogType.Warning )
		{
			if(m_consoleState == ConsoleState.Clear)
				m_consoleState = ConsoleState.Warning;

			typeColor = Color.yellow;
		}

		string[] logList = log.Split('\n');
		foreach( string msg in logList )
		{
			m_line[m_currentLine].type = type;
			m_line[m_currentLine].stack = stack;
			m_line[m_currentLine].log = msg;
			m_line[m_currentLine].color = typeColor;
			m_currentLine = (m_currentLine+1) % m_line.Length;

			// forget firstline if bufferspace was running out
			if( m_currentLine == m_firstLine ) {
				m_firstLine = (m_firstLine+1) % m_line.Length;
			}
		}

		if( type == LogType.Exception || type == LogType.Error )
		{
			if(m_consoleState == ConsoleState.Clear || m_consoleState == ConsoleState.Warning)
				m_consoleState = ConsoleState.Error;

			// Header line separating the message from its stack trace, written under the same
			// wraparound rule as every other slot.
			m_line[m_currentLine].type = type;
			m_line[m_currentLine].stack = stack;
			m_line[m_currentLine].log = "Call stack:";
			m_line[m_currentLine].color = typeColor;
			m_currentLine = (m_currentLine+1) % m_line.Length;
			
			// forget firstline if bufferspace was running out
			if( m_currentLine == m_firstLine ) {
				m_firstLine = (m_firstLine+1) % m_line.Length;
			}

			// A stack ending in '\n' yields a trailing empty string from Split, which becomes a
			// blank line.
			logList = stack.Split('\n');
			foreach( string msg in logList )
			{
				m_line[m_currentLine].type = type;
				m_line[m_currentLine].stack = stack;
				m_line[m_currentLine].log = msg;
				m_line[m_currentLine].color = typeColor;
				m_currentLine = (m_currentLine+1) % m_line.Length;

				// forget firstline if bufferspace was running out
				if( m_currentLine == m_firstLine ) {
					m_firstLine = (m_firstLine+1) % m_line.Length;
				}
			}
		}
	}

	private void ShowConsoleWindow(bool show)
	{
		m_minimized = !show;

		if (m_backgroundTint != null) 
			m_backgroundTint.SetActive(show);
	}

	private void OnGUI()
	{
		GUIStyle buttonTextAlignLeft = new GUIStyle(GUI.skin.button);
		buttonTextAlignLeft.alignment = TextAnchor.MiddleRight;

		GUIStyle buttonTextAlignHorCenter = new GUIStyle(GUI.skin.button);
		buttonTextAlignHorCenter.alignment = TextAnchor.MiddleLeft;

		GUIStyle rowTextStyle = new GUIStyle(GUI.skin.label);
		rowTextStyle.wordWrap = false;

		// Scrollbar thickness follows 5% of the screen width in both directions, so a
		// 1000-pixel-wide screen gets 50-pixel bars.
		GUI.skin.verticalScrollbar.fixedWidth = Screen.width * 0.05f;
		GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * 0.05f;
		GUI.skin.horizontalScrollbar.fixedHeight = Screen.width * 0.05f;
		GUI.skin.horizontalScrollbarThumb.fixedHeight = Screen.width * 0.05f;

		// Severity styles are built once, on the first OnGUI call, because GUI.skin can only be
		// read during OnGUI.
		if (m_buttonConsoleStyle == null)
		{
			m_buttonNormal = new GUIStyle(GUI.skin.button);
			m_buttonWarning = new GUIStyle(GUI.skin.button);
			m_buttonError = new GUIStyle(GUI.skin.button);

			m_buttonNormal.normal.textColor = Color.white;

			m_buttonWarning.normal.textColor = Color.yellow;
			m_buttonWarning.fontStyle = FontStyle.Bold;

			m_buttonError.normal.textColor = Color.red;
			m_buttonError.fontStyle = FontStyle.Bold;

			m_buttonConsoleStyle = m_buttonNormal;
		}
		
		// calculate screen charactaristics
		Rect screenRect = new Rect(m_screenPosition.x * Screen.width, m_screenPosition.y * Screen.height, m_screenSize.x * Screen.width, m_screenSize.y * Screen.height);
		
		// draw miniture console-button or big console window (depending)
		Vector2 buttonSize = new Vector2(100, 50);

		switch (m_consoleState)
		{
			case ConsoleState.Clear:
				m_buttonConsoleStyle = m_buttonNormal;
				break;
			case ConsoleState.Warning:
				m_buttonConsoleStyle = m_buttonWarning;
				break;
			case ConsoleState.Error:
				m_buttonConsoleStyle = m_buttonError;
				break;
		}

		if (m_minimized)
		{
			// Minimized: a 100x50 button on the bottom edge, centred at 20% of the width; on a
			// 1000x600 screen it spans x 150 to 250 and y 550 to 600.
			screenRect.y = Screen.height - buttonSize.y;
			screenRect.height = buttonSize.y;
			screenRect.x = (Screen.width * 0.2f) - (buttonSize.x / 2);
			screenRect.width = buttonSize.x;

			if (m_invisibleDebugButtons)
				SetGUIColorTransparent(true);

			if (GUI.Button(new Rect(screenRect.x, screenRect.y, screenRect.width, screenRect.height), "CONSOLE", m_buttonConsoleStyle))
			{
				ShowConsoleWindow(true);
			}

			if (m_invisibleDebugButtons)
				SetGUIColorTransparent(false);
			
			// Returning here skips drawing the full window.
			return;
		}
		
		GUI.Box( screenRect, string.Empty );
		
		// START close button
		if( GUI.Button(new Rect(screenRect.x, screenRect.y, screenRect.width, (buttonSize.y * 1.5f)), "CLOSE") ) {
			m_consoleState = ConsoleState.Clear;
			ShowConsoleWindow(false);
		}
		
		// START scrollview
		screenRect.y += (buttonSize.y * 1.5f);
		screenRect.height -= buttonSize.y;
		// Computed from last frame's sizes before drawing: true when the view is at or past the
		// bottom, so new lines keep it pinned to the end.
		bool autoScroll = m_scrollPosition.y >= (m_textSize.y - screenRect.height);
		// note; to do a working horizontal scrollbar you need to add a GUILayout.Width()
		// after the GUILayout.label, this will extend the scrollable width size to the label width.
		// If it's static, you can use GUILayout.MaxWidth() - it seems to work a little better.
		// We're using this hack in order to calculate the real textSize though :)
		m_scrollPosition = GUI.BeginScrollView( screenRect, m_scrollPosition, new Rect(0, 0, m_textSize.x, m_textSize.y));
		// Row height is measured from a sample label in this non-wrapping style.
		int lineHeight = (int)rowTextStyle.CalcHeight(new GUIContent("WWW"), 999); // hackity hack hack >_>
		Rect lineRect = new Rect(screenRect.x, 0, m_textSize.x, lineHeight);
		int currentLineIndex = m_firstLine;
		// Width is recomputed each frame as the widest drawn line.
		m_textSize.x = 0;
		// Walks the ring from oldest to newest, drawing each line and measuring its width.
		do
		{
			rowTextStyle.normal.textColor = m_line[currentLineIndex].color;
			GUI.Label( lineRect, m_line[currentLineIndex].log, rowTextStyle );
			
			lineRect.y += lineHeight;

			int pixelWidth = (int)rowTextStyle.CalcSize( new GUIContent(m_line[currentLineIndex].log)).x;
			if( pixelWidth > m_textSize.x ) {
				m_textSize.x = pixelWidth;
			}

			currentLineIndex = (currentLineIndex+1) % m_line.Length;
		}
		while (currentLineIndex != m_currentLine);
		
		// When pinned and the content height changed, scrolls so the last line sits at the bottom;
		// for example, 40 rows of 20 px in a 300 px view give 800 - 300 = 500.
		if( autoScroll && (m_textSize.y != lineRect.y) ) {
			m_scrollPosition.y = lineRect.y-screenRect.height;
		}
		m_textSize.y = lineRect.y;
		
		GUI.EndScrollView();
		// END scrollview
		// END
	}

	private void SetGUIColorTransparent(bool transparent)
	{
		float alpha = 1f;

		if (transparent)
			alpha = 0f;

		// Keeps the current RGB and sets alpha to exactly 0 or 1, so any earlier alpha is not
		// restored.
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
	}

	public void SetDebugButtonsInvisible(bool invisible)
	{
		m_invisibleDebugButtons = invisible;
	}
}

/*
 * Drives a progress bar and three star markers from a score counter supplied by a
 * SmartCounterFetch. HandleReset reads the one-, two- and three-star thresholds from the game
 * interface, zeroes the bar and hides the filled stars. It runs on Awake, on the game screen's
 * reset event and on a counter reset. Other changes start a delayed ramp that steps the score
 * toward the new value. Each step goes through UpdateWithValue, which maps the score piecewise
 * onto the bar so each threshold lands on its configured display percentage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public class StarBar : MonoBehaviour
{
    /// <summary>
    /// The dial that displays the current progress.
    /// </summary>
    [SerializeField] private tk2dUIProgressBar m_progressBar;

    [SerializeField]
    private GameObject m_oneStar;
    [SerializeField]
    private GameObject m_twoStars;
    [SerializeField]
    private GameObject m_threeStars;
    [SerializeField]
    private GameObject m_starOneFilled;
    [SerializeField]
    private GameObject m_starTwoFilled;
    [SerializeField]
    private GameObject m_starThreeFilled;
    [SerializeField]
    private GameScreen m_gameScreen;
    [SerializeField] private SmartCounterFetch m_smartCounter;
    [SerializeField] private float m_delay;
    [SerializeField] private float m_rampToTime;

    /// <summary>
    /// The thresholds are floats, so the band fractions in UpdateWithValue use floating-point
    /// division.
    /// </summary>
    private float m_oneStarScore = 0;
    private float m_twoStarScore = 0;
    private float m_threeStarScore = 0;
    /// <summary>
    /// Score the next ramp starts from. It becomes the target when a ramp finishes, or the last
    /// stepped value when a newer ramp takes over.
    /// </summary>
    private int m_currentScore = 0;
    /// <summary>
    /// Sequence number shared by ramps. Each ramp increments it after its delay, and an older ramp
    /// stops when it changes.
    /// </summary>
    private int m_lastCounter = 0;

    /// <summary>
    /// Percentage of the bar which will show when the player has
    /// reached 1 star. i.e. if the bar height is 100 this will be 50.
    /// </summary>
    [SerializeField]
    private float m_oneStarDisplayPercentage = 50.0f;

    /// <summary>
    /// Percentage of the bar which will show when the player has
    /// reached 2 stars. i.e. if the bar height is 100 this will be 75.
    /// </summary>
    [SerializeField]
    private float m_twoStarsDisplayPercentage = 75.0f;

    /// <summary>
    /// Percentage of the bar which will show when the player has
    /// reached 3 stars. i.e. if the bar height is 100 this will be 100.
    /// </summary>
    [SerializeField]
    private float m_threeStarsDisplayPercentage = 100.0f;

    private List<SmartCounter> m_counters = new List<SmartCounter>();
    
    private void Awake()
    {
        HandleReset();
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        m_lastCounter = 0;

        m_gameScreen.OnReset += HandleReset;

        StartCoroutine(Initialise());
    }

    private void OnDisable()
    {
        m_gameScreen.OnReset -= HandleReset;

        // Clearing the list lets the next enable subscribe again without duplicate handlers.
        foreach (SmartCounter sc in m_counters)
        {
            sc.OnValueChange -= ValueChanged;
        }

        m_counters.Clear();
    }

    private IEnumerator Initialise()
    {
        while (!m_smartCounter.ReadyToFetch())
        {
            yield return null;
        }

        // With no counters the bar stays at zero.
        if (m_smartCounter.GetSmartCounters() != null)
        {
            foreach (SmartCounter sc in m_smartCounter.GetSmartCounters())
            {
                sc.OnValueChange += ValueChanged;
                m_counters.Add(sc);
            }
        }
    }

    protected void HandleReset()
    {
        m_oneStarScore = Singleton<GUIGameInterface>.Instance.GetOneStarScore();
        m_twoStarScore = Singleton<GUIGameInterface>.Instance.GetTwoStarScore();
        m_threeStarScore = Singleton<GUIGameInterface>.Instance.GetThreeStarScore();

        m_currentScore = 0;
        // Zeroing the bar here is the only way it goes down, because UpdateWithValue never lowers
        // it.
        m_progressBar.Value = 0f;

        m_starOneFilled.SetActive(false);
        m_starTwoFilled.SetActive(false);
        m_starThreeFilled.SetActive(false);
    }

    private IEnumerator WaitThenGoToValue(int newValue)
    {
        yield return new WaitForSeconds(m_delay);

        m_lastCounter++;
        int myCounter = m_lastCounter;

        if (m_rampToTime > 0f)
        {
            float timer = 0f;
            float rampValue = 0f;
            while (timer < m_rampToTime)
            {
                timer += Time.deltaTime;
                rampValue = Mathf.Clamp01(timer / m_rampToTime);

                // The step value is worked out before the frame wait but shown only after it, and
                // only if no newer ramp has started.
                int nValue = (int)Mathf.Lerp(m_currentScore, newValue, rampValue);

                yield return null;

                if (m_lastCounter != myCounter)
                {
                    // The value that was not yet shown becomes the start for the ramp that took
                    // over.
                    m_currentScore = nValue;
                    yield break;
                }

                UpdateWithValue(nValue);
            }
            UpdateWithValue(newValue);
        }
        else
        {
            UpdateWithValue(newValue);
        }

        m_currentScore = newValue;
    }

    private void ValueChanged(int newValue, int change, bool reset, Transform origin, BoardEffects.EffectColor color)
    {
        if (reset)
        {
            // This cancels delayed and running ramps so none can write an old score after the
            // reset.
            StopAllCoroutines();
            HandleReset();
        }
        else
        {
            StartCoroutine(WaitThenGoToValue(newValue));
        }
    }

    /// <summary>
    /// Dial increases only when the score calculated is greater than the current dial position.
    /// </summary>
    /// <param name="score"></param>
    private void UpdateWithValue(float score)
    {
        // At or above the three-star threshold the bar is full and all three stars are filled.
        // Each star is activated only if it is not already active.
        if (score >= m_threeStarScore)
        {
            m_progressBar.Value = 1f;
            if( !m_starOneFilled.IsActivated() )
            {
                m_starOneFilled.CustomActivate(true, 0f);
            }

            if (!m_starTwoFilled.IsActivated())
            {
                m_starTwoFilled.CustomActivate(true, 0f);
            }

            if (!m_starThreeFilled.IsActivated())
            {
                m_starThreeFilled.CustomActivate(true, 0f);
            }
        }
        else
        {
            float percentageToTarget = 0f;
            float minimumProgressBarValue = 0f;
            float progressBarRange = 0f;

            // Each band turns the score into a percentage of the way to the next threshold and
            // gives the lowest bar percentage and the span for that band.
            if (score < m_oneStarScore)
            {
                percentageToTarget = ((score) / m_oneStarScore) * 100.0f;
                minimumProgressBarValue = 0.0f;
                progressBarRange = m_oneStarDisplayPercentage;
            }
            else if (score < m_twoStarScore)
            {
                percentageToTarget = ((score - m_oneStarScore) / (m_twoStarScore - m_oneStarScore)) * 100.0f;
                minimumProgressBarValue = m_oneStarDisplayPercentage;
                progressBarRange = m_twoStarsDisplayPercentage - m_oneStarDisplayPercentage;

                if (!m_starOneFilled.IsActivated())
                {
                    m_starOneFilled.CustomActivate(true, 0f);
                }
            }
            else if (score < m_threeStarScore)
            {
                percentageToTarget = ((score - m_twoStarScore) / (m_threeStarScore - m_twoStarScore)) * 100.0f;
                minimumProgressBarValue = m_twoStarsDisplayPercentage;
                progressBarRange = m_threeStarsDisplayPercentage - m_twoStarsDisplayPercentage;

                if (!m_starOneFilled.IsActivated())
                {
                    m_starOneFilled.CustomActivate(true, 0f);
                }

                if (!m_starTwoFilled.IsActivated())
                {
                    m_starTwoFilled.CustomActivate(true, 0f);
                }
            }

            // For example, with thresholds 1000, 2000 and 3000, display percentages 50, 75 and
            // 100, and a score of 1500, the second band gives 50 percent. So 0.5 plus (25 × 50 /
            // 100) / 100 gives 0.625.
            float dialValue = (minimumProgressBarValue / 100.0f) + ((progressBarRange * percentageToTarget) / 100.0f) / 100.0f;

            // Using the current value as the lower clamp keeps the bar from moving backwards.
            m_progressBar.Value = Mathf.Clamp(dialValue, m_progressBar.Value, 1f);
        }
    }
}

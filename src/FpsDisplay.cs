using UnityEngine;

public class FpsDisplay : ZalviZo.Singleton<FpsDisplay> {
	public float FPS { get; private set; }
	[SerializeField] private bool showFPS = true;
	[SerializeField] private float updateInterval = 0.5f;

	private float accum; // FPS accumulated over the interval
	private int frames; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	private void Start()
	{
		timeleft = updateInterval;
	}

	private void Update()
	{
		// Update FPS
		if (showFPS)
		{
			timeleft -= Time.deltaTime;
			// Accumulates per-frame rates scaled by timeScale; at timeScale 0 every sample is
			// zero.
			accum += Time.timeScale/ Time.deltaTime;
			++frames;

			// Interval ended - update FPS and start new interval
			if( timeleft <= 0.0 )
			{
				// Mean of per-frame rates, e.g. 30 frames at 60 and 30 at 30 over 0.5s average to
				// 45.
				FPS = accum / frames;

				// Resets to the full interval, dropping any overshoot past zero.
				timeleft = updateInterval;
				accum = 0.0F;
				frames = 0;
			}
		}
	}
}

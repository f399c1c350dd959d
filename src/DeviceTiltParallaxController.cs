using ZalviZo;
using UnityEngine;

public class DeviceTiltParallaxController : MonoBehaviour {

    [SerializeField] private float m_tiltMultiplier = 2f;

    private void Awake() {
        Update(); // update it once so everything is in the right place
    }
    private void Update() {

        if (SetLiquidAngle.Instance != null) {
            // The glint value is clamped to -2..2 and then scaled. With the default multiplier of
            // 2, x stays within ±4. y and z are reset to 0.
            var tiltPos = new Vector3 (Mathf.Clamp(SetLiquidAngle.Instance.GetGlintDirectionNormalized(), -2f, 2f)*m_tiltMultiplier, 0, 0);
            transform.localPosition = tiltPos;

        }
    }

}

using UnityEngine;
/**
 * Controls the combined frogs and jam glints, by getting the direction
 * from the liquid controller and using it to set the frame in the sprite
 * animator
 */
public class GlintController : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteAnimator m_rotationalGlintAnim;

    /// <summary>
    /// Maps the 0..1 glint direction onto a frame of the default clip.
    /// </summary>
    private void Update()
    {
        float frame = ZalviZo.Singleton<SetLiquidAngle>.Instance.GetGlintDirectionNormalized();
        // A value of exactly 1 would give frames.Length, one past the last frame; the 0.99 upper
        // clamp in SetLiquidAngle keeps the product below that.
        m_rotationalGlintAnim.SetFrame((int)Mathf.Clamp(m_rotationalGlintAnim.DefaultClip.frames.Length * frame, 0, m_rotationalGlintAnim.DefaultClip.frames.Length));
    }
}

/*
 * Drives the visible imp avatar. Update runs a small random state machine over idle, walking and
 * one-off animations. LateUpdate places the avatar at its nav agent's position, tilted about the x
 * axis by depth to follow the map curve, and hides it in darkness. SetUp must run before Update
 * and LateUpdate, since both use the nav behaviour, spawn area and populator it stores. A static
 * counter shared by all imps caps how many walk at once.
 */
using ZalviZo;
using UnityEngine;

public class ImpDisplayBehaviour : MonoBehaviour
{
   [SerializeField] private Animation m_animation;
   [SerializeField] private AnimationClip m_idleAnim;
   [SerializeField] private AnimationClip m_walkAnim;
   [SerializeField] private AnimationClip[] m_miscAnims;
   [SerializeField] private GameObject m_hideNode;
   [SerializeField] private GameObject m_tapIcon;
   [SerializeField] private float m_crossFadeTime = 0.2f;

   /// <summary>
   /// Upper limit, in radians, of the tilt computed in LateUpdate.
   /// </summary>
   private const float k_kMaxRotation = 0.8f;

   private ImpNavBehaviour m_impNav;

   public enum ImpState
   {
      Initial,
      Idle,
      WalkingToLocation,
      DoingAnimation
   }

   private ImpState m_state;
   private ImpSpawnArea m_spawnArea;
   private ImpPopulator m_impPopulator;
   private Transform m_mapCameraOffset;

   private float m_rotationOffset;
   private float m_rotationFactor;
   private bool m_hidden;
   private bool m_allowedToMove;

   /// <summary>
   /// Raised when a walk starts, and lowered when an imp leaves the walking state through
   /// ChangeState or is destroyed while walking.
   /// </summary>
   private static int s_numImpsWalking = 0;
   /// <summary>
   /// Countdown shared by the Idle and DoingAnimation states.
   /// </summary>
   private float m_idleDuration;
   private float m_walkDuration;
   /// <summary>
   /// Guards the mesh swap so it happens once; OnEnable also uses it to tell whether SetUp has run
   /// yet.
   /// </summary>
   private bool m_setUpMeshes = false;

   public void SetUp(ImpNavBehaviour navBehaviour, ImpSpawnArea spawnArea, Transform offset, float rotationOffset, float rotationFactor, ImpPopulator populator, bool isAllowedToMove)
   {
      m_rotationOffset = rotationOffset;
      m_rotationFactor = rotationFactor;
      m_mapCameraOffset = offset;
      m_impPopulator = populator;
      m_impNav = navBehaviour;
      m_spawnArea = spawnArea;
      m_allowedToMove = isAllowedToMove;
      var shouldHide = m_impPopulator.IsAreaInDarkness(m_spawnArea.transform);

      // Toggles the hide node only when the darkness result changes.
      if (m_hidden != shouldHide)
      {
         m_hideNode.CustomActivate(!shouldHide);
         m_hidden = shouldHide;
      }

      if (!isAllowedToMove)
      {
         m_impNav.StopWalking();
      }

      // Cache all the meshes
      if (!m_setUpMeshes)
      {
         // One seed is used for every child mesh, so all parts of this imp map to the same grid
         // cell in ImpCache.
         var impRandSeed = UnityEngine.Random.Range(0, 100);
         var meshFilters = GetComponentsInChildren<MeshFilter>(true);
         foreach (var meshFilter in meshFilters)
         {
            // Without an ImpCache in the scene, the original meshes stay.
            if (ImpCache.Instance != null)
            {
               meshFilter.sharedMesh = ImpCache.Instance.GetMeshFor(meshFilter.sharedMesh, impRandSeed);
            }
         }
         m_setUpMeshes = true;
      }
   }

   void OnEnable()
   {
      if (m_setUpMeshes)
      {
         // Going through Initial stops the agent and lowers the walking count before a new state
         // is picked.
         if (m_state == ImpState.WalkingToLocation)
         {
            ChangeState(ImpState.Initial);
         }

         SwitchToRandomState();
      }
   }

   void OnDestroy()
   {
      if (m_state == ImpState.WalkingToLocation)
      {
         s_numImpsWalking--;
      }
   }

   private void Update()
   {
      switch (m_state)
      {
         // Initial has no timer, so a state is chosen on its first update.
         case ImpState.Initial:
            SwitchToRandomState();
            break;
         case ImpState.WalkingToLocation:
            m_walkDuration -= Time.deltaTime;
            // A walk ends on arrival within 1 unit or after its 5 second limit, whichever comes
            // first.
            if (m_impNav.IsAtDestination() || m_walkDuration < 0)
            {
               SwitchToRandomState();
            }
            break;
         case ImpState.Idle:
            m_idleDuration -= Time.deltaTime;
            if (m_idleDuration < 0)
            {
               SwitchToRandomState();
            }
            break;
         case ImpState.DoingAnimation:
            m_idleDuration -= Time.deltaTime;
            if (m_idleDuration < 0)
            {
               SwitchToRandomState();
            }
            break;
      }
   }

   private void LateUpdate()
   {
      var navTransform = m_impNav.transform;
      var cameraPosRelativeToImp = navTransform.position + m_mapCameraOffset.position;
      // The tilt grows with depth beyond m_rotationOffset and is clamped to 0 through
      // k_kMaxRotation. For example, z 12, offset 10 and factor 0.1 give 0.2 radians.
      var rotation = Mathf.Min(Mathf.Max(cameraPosRelativeToImp.z - m_rotationOffset, 0)*m_rotationFactor, k_kMaxRotation);

      // Rotates the y and z of the offset position about the x axis by the tilt, keeping the
      // agent's x.
      var newNavPos = new Vector3(navTransform.position.x, Mathf.Cos(rotation) * (cameraPosRelativeToImp.y) - Mathf.Sin(rotation) * cameraPosRelativeToImp.z,
         Mathf.Cos(rotation) * cameraPosRelativeToImp.z + Mathf.Sin(rotation) * (cameraPosRelativeToImp.y));
      transform.position = newNavPos;
      // The up vector is tilted by the same angle, so the avatar leans with the curve.
      transform.rotation = Quaternion.LookRotation(navTransform.forward, new Vector3(0, Mathf.Cos(rotation), Mathf.Sin(rotation)));
      
      var shouldHide = m_impPopulator.IsAreaInDarkness(m_spawnArea.transform);

      if (m_hidden != shouldHide)
      {
         m_hideNode.CustomActivate(!shouldHide);
         m_hidden = shouldHide;
      }
   }

   private void SwitchToRandomState()
   {
      // The integer overload excludes the upper bound, so this yields 0, 1 or 2. If the walk
      // branch is blocked by the cap of 10 or by m_allowedToMove, or if there are no misc clips,
      // the state is left as it was, and Update usually picks again on the next frame.
      var nextState = Random.Range(0, 3); 
      if (nextState == 0)
      {
         ChangeState(ImpState.Idle);
         m_idleDuration = Random.Range(3f, 6f);
         if (m_animation != null && m_idleAnim != null)
         {
            m_animation.CrossFade(m_idleAnim.name, m_crossFadeTime);
         }
      }
      else if (nextState == 1 && s_numImpsWalking < 10 && m_allowedToMove)
      {
         // The goal is a random point in a square of half-width GetMaxRadius around the spawn
         // area.
         var goalPosition = m_spawnArea.transform.position + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)) * m_spawnArea.GetMaxRadius();
         // Leaving any earlier walk first keeps the walking count balanced before it is raised
         // again.
         ChangeState(ImpState.Initial);
         if (m_impNav.WalkTo(goalPosition))
         {
            m_walkDuration = 5;
            if (m_animation != null && m_walkAnim != null)
            {
               m_animation.CrossFade(m_walkAnim.name, m_crossFadeTime);
            }

            ChangeState(ImpState.WalkingToLocation);
            s_numImpsWalking++;
         }
         else
         {
            ChangeState(ImpState.Idle);
            // The float overload is used here, so the pause lasts between 1 and 2 seconds.
            m_idleDuration = Random.Range(1f, 2);
         }
      }
      else if (nextState == 2 && m_miscAnims.Length > 0)
      {
         var newClip = m_miscAnims[Random.Range(0, m_miscAnims.Length)];
         m_animation.CrossFade(newClip.name, m_crossFadeTime);
         // Adds the clip length to whatever remains on the timer.
         m_idleDuration += newClip.length;
         ChangeState(ImpState.DoingAnimation);
      }
   }

   public void SetTappableIconVisible(bool state)
   {
      m_tapIcon.SetActive(state);
   }

   public void PlayTapAnimation()
   {
      // Interrupts any state, including a walk, because ChangeState stops the agent.
      var newClip = m_miscAnims[Random.Range(0, m_miscAnims.Length)];
      m_animation.CrossFade(newClip.name, m_crossFadeTime);
      m_idleDuration += newClip.length;
      ChangeState(ImpState.DoingAnimation);
   }

   private void ChangeState(ImpState newState)
   {
      var currentState = m_state;
      // Leaving WalkingToLocation is where the agent is stopped and the shared count is lowered.
      if (currentState == ImpState.WalkingToLocation)
      {
         m_impNav.StopWalking();
         s_numImpsWalking--;
      }
      m_state = newState;
   }
}

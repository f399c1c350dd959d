/*
 * On Start, spawns one high-score display from the prefab under the given parent, using identity
 * transforms.
 */
using Parse;
using Flurry;
using ZalviZo;
using UnityEngine;

public class ShowHighScoreDisplayArea : MonoBehaviour
{
    [SerializeField]
    private GameObject m_highScoreDisplayPrefab;

    [SerializeField]
    private Transform m_highScoreParentTransform;

    private void Start()
    {
        SpawningHelpers.InstantiateUnderWithIdentityTransforms(m_highScoreDisplayPrefab, m_highScoreParentTransform);
    }
}

/*
 * Activates exactly one of several prepared root objects, chosen by a count.
 */
using UnityEngine;

/// <summary>
/// スキル経験玉ごろごろ管理
/// </summary>
public class SkillExpDropController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] roots;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="size">配置数</param>
    public void Initialize (int size)
    {
        for (int i = 0; i < roots.Length; ++i)
        {
            roots [i].SetActive (false);
        }

        // Keeps the index in range. With five roots, 0 picks roots[0] and 8 picks roots[4], so the
        // array needs at least one entry.
        size = Mathf.Clamp (size, 1, roots.Length);
        roots [size - 1].SetActive (true);
    }
}

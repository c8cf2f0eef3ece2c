/*
 * Keeps at most one of three status keywords enabled on the sprite's material, switching through
 * the private Show, Stay and Hide methods and turning the object off through Deactivate.
 * currentStatus records the active keyword, so each switch disables only the previous one.
 */
using UnityEngine;

public class EnemySignStatusSwitcher : MonoBehaviour
{
  private const string STATUS_SHOW = "_STAT_SHOW";
  private const string STATUS_STAY = "_STAT_STAY";
  private const string STATUS_HIDE = "_STAT_HIDE";

  private void Show()
  {
    SwitchStatusTo(STATUS_SHOW);
  }

  private void Stay()
  {
    SwitchStatusTo(STATUS_STAY);
  }

  private void Hide()
  {
    SwitchStatusTo(STATUS_HIDE);
  }

  private void Deactivate()
  {
    DisableStatusKeyword(STATUS_HIDE);
    gameObject.SetActive(false);
  }

  private Material SpriteMaterial
  {
    get
    {
      if (spriteMaterial)
      {
        return spriteMaterial;
      }

      var spriteRenderer = GetComponent<SpriteRenderer>();
      // Reading renderer.material gives this renderer its own material instance, so keyword
      // changes affect only this sprite; the result is cached for later calls.
      if (spriteRenderer == null || spriteRenderer.material == null)
      {
        return null;
      }

      spriteMaterial = spriteRenderer.material;
      return spriteMaterial;
    }
  }

  private void Start()
  {
    DisableStatusKeyword(STATUS_SHOW);
    DisableStatusKeyword(STATUS_STAY);
    DisableStatusKeyword(STATUS_HIDE);
  }

  private void SwitchStatusTo(string stat)
  {
    if (currentStatus == stat) return;

    DisableStatusKeyword(currentStatus);
    EnableStatusKeyword(stat);
    currentStatus = stat;
  }

  private void EnableStatusKeyword(string keyword)
  {
    if (keyword == string.Empty) return;
    if (SpriteMaterial.IsKeywordEnabled(keyword)) return;
    SpriteMaterial.EnableKeyword(keyword);
  }

  private void DisableStatusKeyword(string keyword)
  {
    // The empty check covers the first switch, when currentStatus still holds string.Empty and
    // there is nothing to disable.
    if (keyword == string.Empty) return;
    if (!SpriteMaterial.IsKeywordEnabled(keyword)) return;
    SpriteMaterial.DisableKeyword(keyword);
  }

  private Material spriteMaterial;
  private string currentStatus = string.Empty;
}

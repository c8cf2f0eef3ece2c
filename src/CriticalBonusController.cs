/*
 * Writes a given integer into a UI text and can destroy its own game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CriticalBonusController : MonoBehaviour
{
  [SerializeField]
  private Text number;

  public void Initialize(int number)
  {
    this.number.text = number.ToString();
  }

  private void Destroy()
  {
    Destroy(gameObject);
  }
}

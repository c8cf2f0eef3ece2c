/*
 * Spins two focus rings every frame and tints three focus sprites by attribute. Update reads the
 * focuses flag, which OnFocus and OnBlur set together with the Animator's "focuses" bool, so the
 * ring speed and the animation switch at the same moment. Initialize only sets colours and can be
 * called at any time.
 */
using Battle.BattleMain;

using UnityEngine;

public class CharaFocusManager : MonoBehaviour {

  [SerializeField]
  private UnityEngine.GameObject outerFocus;
  [SerializeField]
  private UnityEngine.GameObject innerFocus;
  [SerializeField]
  private UnityEngine.GameObject emittingFocus;

  [SerializeField]
  private float defaultRotationVelocity1;
  [SerializeField]
  private float defaultRotationVelocity2;
  [SerializeField]
  private float hiSpeedRotationVelocity1;
  [SerializeField]
  private float hiSpeedRotationVelocity2;

  [SerializeField]
  private Color red = Color.red;
  [SerializeField]
  private Color blue = Color.blue;
  [SerializeField]
  private Color green = Color.green;
  [SerializeField]
  private Color yellow = Color.yellow;
  [SerializeField]
  private Color purple = Color.magenta;
  
  #region - - - - - Main - - - - -

  void Update() {
    // Velocities are degrees per second around z, scaled by frame time so the speed does not
    // depend on frame rate; for example, 90 at 0.02 s per frame turns the ring 1.8 degrees.
    if(focuses) {
      this.outerFocus.transform.Rotate(0, 0, hiSpeedRotationVelocity1 * Time.deltaTime);
      this.innerFocus.transform.Rotate(0, 0, hiSpeedRotationVelocity2 * Time.deltaTime);
    } else {
      this.outerFocus.transform.Rotate(0, 0, defaultRotationVelocity1 * Time.deltaTime);
      this.innerFocus.transform.Rotate(0, 0, defaultRotationVelocity2 * Time.deltaTime);
    }
  }

  #endregion // Main

  #region - - - - - IF - - - - -

  public void Initialize(Battle.BattleMain.AttributeType attributeType) {
    // Any attribute outside the five listed falls back to white; the five colours come from the
    // inspector, with the named colours as defaults.
    var color = attributeType == Battle.BattleMain.AttributeType.RED ? red :
                attributeType == Battle.BattleMain.AttributeType.BLUE ? blue :
                attributeType == Battle.BattleMain.AttributeType.GREEN ? green :
                attributeType == Battle.BattleMain.AttributeType.YELLOW ? yellow :
                attributeType == Battle.BattleMain.AttributeType.PURPLE ? purple :
                Color.white;

    this.outerFocus.GetComponent<SpriteRenderer>().color = color;
    this.innerFocus.GetComponent<SpriteRenderer>().color = color;
    this.emittingFocus.GetComponent<SpriteRenderer>().color = color;
  }

  #endregion // IF

  #region - - - - - Animation Event - - - - -

  public void OnFocus() {
    this.focuses = true;
    this.Anim.SetBool("focuses", true);
  }

  public void OnBlur() {
    this.focuses = false;
    this.Anim.SetBool("focuses", false);
  }

  #endregion // Animation Event

  #region - - - - - Property - - - - -

  private bool focuses;

  /// <summary>
  /// Fetches the Animator on first use and caches it, so the focus events work even if they fire
  /// before anything else has touched the component.
  /// </summary>
  private Animator Anim {
    get {
      return this.anim = this.anim != null ? this.anim : GetComponent<Animator>();
    }
  }

  private Animator anim;

  #endregion // Property
}

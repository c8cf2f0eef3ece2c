/*
 * Animates an HP gauge toward a target value set through CurrentHP. Initialize sets the maximum
 * and the target, then enables Update. While the displayed NowHP differs from CurrentHP, Update
 * picks a Fine, Caution or Danger state, fires Animator triggers when the state worsens, eases
 * NowHP toward the target, fills the three gauge images and refreshes the HP text and its colour.
 * prevState keeps the last state so that triggers fire only on a change.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3;

public class GodTreeHPController : MonoBehaviour
{
	private enum State
	{
		Fine, Caution, Danger,
	}

	[SerializeField]
	private Image fineGauge;
	[SerializeField]
	private Image cautionGauge;
	[SerializeField]
	private Image dangerGauge;
	[SerializeField]
	private Text currentHPText;
	[SerializeField]
	private Text maxHPText;

	[SerializeField]
	private Color fineColor = Color.white;
	[SerializeField]
	private Color cautionColor = Color.white;
	[SerializeField]
	private Color dangerColor = Color.white;

	private Animator anim;
	private State currentState;
	private State prevState;
	private int maxHP;
	private int cautionHP;
	private int dangerHP = 1;
	private bool initialized;
	private BattleDebug battleDebug;
	/// <summary>
	/// -1 marks the displayed value as unset; the NowHP getter then starts it at maxHP, so the
	/// first update drains from full.
	/// </summary>
	private float nowHP = -1.0f;
	private float smoothTime = 0.1f;
	private float velocity = 0.0f;
	private float maxSpeed = 20.0f;

	private Animator Anim {
		get {
			return this.anim = this.anim != null ? this.anim : GetComponent<Animator>();
		}
	}

	public int CurrentHP { get; set; }

	private int DangerHP {
		get {
			return this.dangerHP;
		}
	}

	private int CautionHP {
		get {
			// Computed on first read and kept: with maxHP 25, integer division gives 12, so 12 HP
			// is Caution and 13 is Fine.
			return this.cautionHP = this.cautionHP == 0 ? Mathf.FloorToInt(this.maxHP / 2) : this.cautionHP;
		}
	}

	private float NowHP {
		get {
			return this.nowHP = this.nowHP < 0.0f ? this.maxHP : this.nowHP;
		}
		set {
			this.nowHP = value < 0.0f ? 0.0f : value;
		}
	}

	public void Initialize(int maxHP)
	{
		SetMaxHP(maxHP);
		SetCurrentHP(maxHP);
		initialized = true;
	}

	private void Update()
	{
		if (!initialized) return;
		if (NowHP == CurrentHP) return;
	    currentState = GetCurrentState();
	    UpdateGauges();
	    prevState = currentState;
	}

	private State GetCurrentState()
	{
	    // Example with maxHP 100: CurrentHP 1 is Danger, 40 and 50 are Caution, and 51 is Fine.
	    if (CurrentHP <= DangerHP) return State.Danger;
	    if (CurrentHP <= CautionHP) return State.Caution;
	    return State.Fine;
	}

	private void UpdateGauges()
	{
		TransitionState();
		UpdateFillAmount();
	    FillGauges();
	    UpdateCurrentHP();
	}

	private void TransitionState()
	{
	    // Only worsening moves fire a trigger; moving back up to Caution or Fine fires nothing.
	    switch (prevState)
	    {
	        case State.Fine:
	            switch (currentState)
	            {
	                case State.Danger:
	                    Anim.SetTrigger("isDangerous");
	                    break;
	                case State.Caution:
	                    Anim.SetTrigger("isCautious");
	                    break;
	            }
	            break;
	        case State.Caution:
	            switch (currentState)
	            {
	                case State.Danger:
	                    Anim.SetTrigger("isDangerous");
	                    break;
	            }
	            break;
	        case State.Danger:
	            break;
	    }
	}

	private void UpdateFillAmount()
	{
		// SmoothDamp eases over about 0.1 s but moves at most 20 HP per second, so a drop of 60 HP
		// takes at least 3 s to show.
		NowHP = Mathf.SmoothDamp(NowHP, (float)CurrentHP, ref velocity, smoothTime, maxSpeed);
	}

	private void FillGauges()
	{
	    var note = NowHP / maxHP;
	    fineGauge.fillAmount = note;
	    cautionGauge.fillAmount = note;
	    dangerGauge.fillAmount = note;
	}

	private void UpdateCurrentHP()
	{
		SetCurrentHP();
	}

	private void SetMaxHP(int maxHP)
	{
		this.maxHP = maxHP;
	    maxHPText.text = this.maxHP.ToString();
	}

	private void SetCurrentHP(int currentHP)
	{
	    CurrentHP = currentHP;
		SetCurrentHP();
	}

	private void SetCurrentHP()
	{
	    // Negative HP is shown as 0; the colour follows currentState, which during Initialize is
	    // still the default, Fine.
	    var hp = CurrentHP >= 0 ? CurrentHP : 0;
	    currentHPText.text = hp.ToString();

	    var color = Color.white;
	    switch (currentState)
	    {
	        case State.Fine:
	            color = fineColor;
	            break;
	        case State.Caution:
	            color = cautionColor;
	            break;
	        case State.Danger:
	            color = dangerColor;
	            break;
	    }
		currentHPText.color = color;
	}
}

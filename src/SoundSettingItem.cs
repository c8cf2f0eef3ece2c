/*
 * One volume row: a slider, a percentage label, level icons and a button that cycles through
 * preset volumes. A ReactiveProperty mirrors the slider in both directions, so owners such as the
 * settings page read and write the volume through it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using System;
using Y3;
using UniRx;

using Y3.Sound;
using Y3.UI;

public class SoundSettingItem : MonoBehaviour{

	[SerializeField]
	ExText title;

	[SerializeField]
	Text volumeLabel;

	[SerializeField]
	Slider volumeSlider;

	/// See how loud the BGM is.
	[SerializeField]
	private RectTransform[] volumeImage;


	[SerializeField]
	private Button volumeButton;

	ReactiveProperty<float> value = new ReactiveProperty<float>();

	/// <summary>
	/// Owners write this property to move the slider. Setting the slider's value fires its change
	/// callback as well, so the difference filter in Start drops that echo when the value already
	/// matches.
	/// </summary>
	public ReactiveProperty<float> ReactiveProperty(){
		return value;
	}


	// Use this for initialization
	void Start () {
		//OnValueChangedAsObservableはSliderをドラッグしたときだけ反応する
		var vol = volumeSlider.OnValueChangedAsObservable ();

		//外側から値を変えたときにスライダーの値を変更する
		value.Subscribe (obj => volumeSlider.value = obj);

		//Sliderのドラッグで値を変えたときはValueも変更する
		vol.Where (arg => Math.Abs(arg - value.Value) > 0)
			.Subscribe (obj => value.Value = obj);
		
		// The icons follow the slider. At 0.8 both icons show, at 0.5 icon 2 hides, and at 0 both
		// hide. Element 0 is never touched, but the array needs at least three entries.
		vol.Select(arg => arg >= 0.6666667f).Subscribe(obj => volumeImage[2].gameObject.SetActive(obj));
		vol.Select(arg => arg >= 0.0033333334f).Subscribe(obj => volumeImage[1].gameObject.SetActive(obj));
		// The label truncates rather than rounds: 0.756 shows "75".
		vol.SubscribeToText(volumeLabel, arg => ((int)(arg * 100)).ToString());

		volumeButton.OnClickAsObservable ()
					.Select (_ => volumeSlider.value)
					.Subscribe (obj => {
						// The button cycles through presets. A value at or above 0.6666667 goes to
						// 0, one above 0.0033333334 goes to 1, and anything else goes to 0.5,
						// giving the cycle 0 → 0.5 → 1 → 0.
						if (obj >= 0.6666667f) {
							volumeSlider.value = 0;
						} else if (obj > 0.0033333334f) {
							volumeSlider.value = 1;
						} else {
							volumeSlider.value = 0.5f;
						}
					});
	}

	// Update is called once per frame
	void Update () {

	}
}

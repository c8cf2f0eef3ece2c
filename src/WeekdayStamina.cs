/*
 * Tracks weekday stamina from header data and updates it locally. Setup copies the header values,
 * and UpdateRecoveryTime turns the full-recovery timestamp into remaining seconds. A one-second
 * interval counts those seconds down and derives the current stamina from them.
 */
using System;
using UniRx;
using UnityEngine;
using Y3.Entities;
using Y3.Utils;

public class WeekdayStamina
{
	private bool inited;

	public ReactiveProperty<int> ExceededStamina = new ReactiveProperty<int>();

	public ReactiveProperty<int> ExceededWeekdayStamina = new ReactiveProperty<int>();

	public ReactiveProperty<int> MaxWeekdayStamina = new ReactiveProperty<int>();

	public ReactiveProperty<int> CurrentWeekdayStamina = new ReactiveProperty<int>();

	private ReactiveProperty<int> WeekdayStaminaFullRecoveryAt = new ReactiveProperty<int>();

	private ReactiveProperty<int> WeekdayStaminaRecoverySecond = new ReactiveProperty<int>();

	private ReactiveProperty<int> WeekdayStaminaFullRecoverySecond = new ReactiveProperty<int>();

	public IObservable<int> FullRecoverySecondObservable()
	{
		return WeekdayStaminaFullRecoverySecond.AsObservable();
	}

	public string TimeLeft()
	{
		// Remaining full-recovery seconds modulo seconds per point gives the wait for the next
		// point: 1000 and 300 give 100, shown as "01:40". The % 3600 drops whole hours, and a
		// per-point value of zero makes % throw DivideByZeroException.
		int num = WeekdayStaminaFullRecoverySecond.Value % WeekdayStaminaRecoverySecond.Value;
		if (num < 0)
		{
			num = 0;
		}
		return string.Format("{0:D2}:{1:D2}", (num % 3600) / 60, num % 60);
	}

	public void Setup(HeaderEntity.HeaderData data)
	{
		ExceededStamina.Value = data.exceeded_weekday_stamina;
		ExceededWeekdayStamina.Value = data.exceeded_weekday_stamina;
		MaxWeekdayStamina.Value = data.max_weekday_stamina;
		CurrentWeekdayStamina.Value = data.weekday_stamina;
		WeekdayStaminaRecoverySecond.Value = data.weekday_stamina_recovery_second;
		UpdateRecoveryTime(data.weekday_stamina_full_recover_at);
	}

	public void UpdateRecoveryTime(int recoveryAt)
	{
		WeekdayStaminaFullRecoveryAt.Value = recoveryAt;
		TimeSpan timeSpan = TimeUtil.GetDiffTime(WeekdayStaminaFullRecoveryAt.Value);
		WeekdayStaminaFullRecoverySecond.Value = (int)timeSpan.TotalSeconds;

		// The interval is subscribed only on the first call; later calls just reset the remaining
		// seconds, which the same subscription keeps counting down.
		if (!inited)
		{
			inited = true;
			Observable.Interval(TimeSpan.FromSeconds(1.0)).Where((long _) => WeekdayStaminaFullRecoverySecond.Value > 0)
					  .Subscribe(delegate
					  {
						  WeekdayStaminaFullRecoverySecond.Value--;
						  // With max 5, 300 seconds per point and 600 seconds left, ceil(2.0) is 2
						  // and current is 3; it stays 3 until the counter reaches 300, then
						  // becomes 4.
						  CurrentWeekdayStamina.Value = MaxWeekdayStamina.Value - Mathf.CeilToInt((float)WeekdayStaminaFullRecoverySecond.Value / (float)WeekdayStaminaRecoverySecond.Value);
					  });
		}
	}
}

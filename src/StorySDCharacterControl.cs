/*
 * Switches a character between idle and running sprite animations by watching, on FixedUpdate,
 * whether its anchored position changes.
 */
using Y3.Utils;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.AI;

using Y3.Data;
using DragonBones;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.MouthMovement;

public class StorySDCharacterControl : MonoBehaviour
{
	[SerializeField]
	private SpriteAnimator idle;

	[SerializeField]
	private SpriteAnimator moving;


	private enum State{
		Idle=0,
		Run=1,
	}

	private State state;

	void Start()
	{
		var characterRectTransform = transform as RectTransform;

		// Buffer(2) splits the samples into non-overlapping pairs, so the state is judged every
		// second fixed step; equal squared distances from the origin count as Idle, e.g. (3,4)
		// then (4,3) both give 25.
		characterRectTransform.FixedUpdateAsObservable()
			.Select(_ => characterRectTransform.anchoredPosition.sqrMagnitude)
			.Buffer(2)
			.Where(arg => arg.Count >= 2)
			.Select(arg =>
			{
				return arg[0].CompareTo(arg[1]) == 0 ? State.Idle : State.Run;
			})
			.DistinctUntilChanged()
			.Subscribe(nextState =>
			{
				if (state != nextState)
				{
					state = nextState;
					switch (state)
					{
						case State.Idle:
							moving.EndAnimation();
							idle.StartAnimation();
							break;
						case State.Run:
							moving.StartAnimation();
							idle.EndAnimation();
							break;
					}
				}
			})
			.AddTo(this);

		// state starts at its default value, Idle, so the idle animation is started here directly.
		idle.StartAnimation();
	}
}

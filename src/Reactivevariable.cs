/*
 * Tracks the value held before the latest change. Each constructor subscribes to the property
 * itself, and on every emission that subscription moves the last seen value into OldValue.
 */
using UnityEngine;
using System;
using UniRx;

public class ReactiveVariable<T> : ReactiveProperty<T> {
	private T tempValue = default(T);

	public T OldValue {
		get;
		private set;
	}

	public ReactiveVariable() : base() {
		this.Subscribe(_ => {
			OldValue = tempValue;
			tempValue = _;
		});
	}

	public ReactiveVariable(T initialVal) : base(initialVal) {
		this.Subscribe(_ => {
			OldValue = tempValue;
			tempValue = _;
		});
	}
}

// Stand-in for UniRx's uGUI bindings (UnityUIComponentExtensions, UnityEventExtensions): UnityEvents and
// UI controls as observables, and observables written into Text and Selectable.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Observable.FromEvent<UnityAction, Unit>(h => () => h(Unit.Default), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Observable.FromEvent<UnityAction<T>, T>(h => new UnityAction<T>(h), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        // The value controls tell their current value on subscribing, then each change.
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => Current(() => toggle.isOn, toggle.onValueChanged);
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) => Current(() => slider.value, slider.onValueChanged);
        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField) => Current(() => inputField.text, inputField.onValueChanged);
        public static IObservable<UnityEngine.Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) => scrollRect.onValueChanged.AsObservable();

        static IObservable<T> Current<T>(Func<T> value, UnityEvent<T> changed) => new AnonymousObservable<T>(o =>
        {
            o.OnNext(value());
            return changed.AsObservable().Subscribe(o);
        });

        public static IDisposable SubscribeToText(this IObservable<string> source, Text text) => source.Subscribe(x => text.text = x);
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector) => source.Subscribe(x => text.text = selector(x));
        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable) => source.Subscribe(x => selectable.interactable = x);
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Utils
{
    /// <summary>
    /// Conversions the screens share: texts by ID, enums from server values, a safe Text setter, and
    /// small object helpers.
    /// </summary>
    public static class ConvertUtil
    {
        /// <summary>The ID's text, or with arguments its formatted text.</summary>
        public static string ConvertToString(this TextData.IDs id, params object[] args) =>
            args == null || args.Length == 0 ? TextData.Get(id).text : TextData.Format(id, args);

        /// <summary>The text of the ID named by the key (as "Stage_" + a quest type), or null when there is none.</summary>
        public static string ToY3Str(string key) =>
            Enum.TryParse(key, out TextData.IDs id) && Enum.IsDefined(typeof(TextData.IDs), id) ? TextData.Get(id).text : null;

        /// <summary>Sets the text when the Text exists; an empty value shows the fallback when one is given.</summary>
        public static void SetText(this Text text, string value, string fallback = null)
        {
            if (text == null) return;
            text.text = string.IsNullOrEmpty(value) && fallback != null ? fallback : value;
        }

        /// <summary>Sets the text like SetText; a changed value gives the label a short pop.</summary>
        public static void SetTextAnimated(this Text text, string value)
        {
            if (text == null || text.text == value) return;
            text.text = value;
            DOTween.Sequence().Append(text.transform.DOScale(1.2f, 0.1f)).Append(text.transform.DOScale(1f, 0.1f));
        }

        /// <summary>SetActive only when the state changes.</summary>
        public static void SetActiveExt(this GameObject gameObject, bool on)
        {
            if (gameObject != null && gameObject.activeSelf != on) gameObject.SetActive(on);
        }

        public static void SetActiveExt(this Component component, bool on)
        {
            if (component != null) component.gameObject.SetActiveExt(on);
        }

        /// <summary>The enum value named (or numbered) by the text; anything else gives the default.</summary>
        public static T ToEnum<T>(string value, T defaultValue) where T : struct =>
            Enum.TryParse(value, true, out T result) && Enum.IsDefined(typeof(T), result) ? result : defaultValue;

        public static T ToEnum<T>(int value, T defaultValue) where T : struct =>
            Enum.IsDefined(typeof(T), value) ? (T)Enum.ToObject(typeof(T), value) : defaultValue;

        public static bool IsNullEmptyOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static string RemoveNewLine(string value) => value?.Replace("\r", string.Empty).Replace("\n", string.Empty);

        /// <summary>"x,y" (brackets and spaces allowed) as a Vector2; anything else is zero.</summary>
        public static Vector2 ToVector2(string value)
        {
            var parts = (value ?? string.Empty).Trim('(', ')', ' ').Split(',');
            return parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y) ? new Vector2(x, y) : Vector2.zero;
        }

        /// <summary>A debug dump of the object: its JSON.</summary>
        public static string DumpObject(object obj)
        {
            try { return LitJson.JsonMapper.ToJson(obj); }
            catch (Exception e) { return obj?.GetType().Name + " (" + e.Message + ")"; }
        }

        /// <summary>A copy of the whole object graph: no object of the copy is shared with the original.</summary>
        public static T DeepClone<T>(T obj) => (T)Clone(obj, new Dictionary<object, object>(System.Collections.Generic.ReferenceEqualityComparer.Instance));

        static object Clone(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value is Type || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (copies.TryGetValue(value, out var done)) return done;
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                copies[value] = arrayCopy;
                if (array.Rank == 1)
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Clone(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            copies[value] = copy;
            for (var t = value.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(copy, Clone(f.GetValue(value), copies));
            return copy;
        }
    }
}

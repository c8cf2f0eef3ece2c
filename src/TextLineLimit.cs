/*
 * Limits the number of lines typed into the attached InputField. Awake finds the field if the
 * Inspector left it unset and subscribes to non-empty value changes, tied to this component's
 * lifetime. OnValueChange counts newlines and cuts the text back when the limit is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(InputField))]
public class TextLineLimit : MonoBehaviour
{
    [Header("コード側にとります")]
    [SerializeField]
    InputField input;

    [SerializeField]
    int lineLimit = 1;

    public void Awake()
    {
        if (input == null)
        {
            input = GetComponent<InputField>();
        }

        input.onValueChanged.AsObservable()
            .Where(arg => arg.Length > 0)
            .Subscribe(OnValueChange)
            .AddTo(this);
    }

    public void OnValueChange(string line)
    {
        var pos = line.LastIndexOf(System.Environment.NewLine, System.StringComparison.Ordinal);

        var total = line.Length;
        var size = System.Environment.NewLine.Length;
        // Counts newlines from how much the text shrinks when they are removed, divided by the
        // newline length, so two-character newlines count once each.
        var count = (total - line.Replace(System.Environment.NewLine, string.Empty).Length) / size;
        if (count >= lineLimit)
        {
            // Cuts off the last newline and everything after it. With lineLimit 1, "ab" plus a
            // newline becomes "ab" again. The count is at least 1 here, so pos is never -1.
            input.text = line.Substring(0, pos);
        }
    }
}

/*
 * Popup that asks for a birth year and month, checks it, and passes the raw text to whoever set
 * onStartRegister. An invalid entry shows a generic OK message box instead. Cancel destroys the
 * popup and hides the input blocker.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using DRAVILOR.Shop;
using Y3.Utils;
using System;

public class ConfirmUserAgePopupView : MonoBehaviour
{
    [SerializeField] InputField inputUserAge;
    [SerializeField] Button btnCancel;
    [SerializeField] Button btnRegister;
    [SerializeField] Text lblRuleCharged;

    public Action<string> onStartRegister;

    void Start()
    {
        btnCancel.onClick.AddListener(() => Hide());
        btnRegister.onClick.AddListener(() => RegisterUserAge());
    }

    public void Hide()
    {
        if (null != gameObject)
        {
            Destroy(gameObject);
        }

        BlockInputManager.Instance.Hide();
    }

    void RegisterUserAge()
    {
        int year;
        int month;

        // Only valid input reaches the callback; the parsed year and month are dropped and the
        // original string is passed on.
        if (CheckValid(inputUserAge.text, out year, out month))
        {
            if (onStartRegister != null)
            {
                onStartRegister(inputUserAge.text);
            }
        }
        else
        {
            MessageDialog(TextData.Get(TextData.IDs.InvalidDate).text);
        }
    }

    public void SetRule(string content)
    {
        lblRuleCharged.text = content;
    }
    /// <summary>
    /// Takes the first four characters as the year and the rest as the month, e.g. "199005" gives
    /// 1990 and 5. Only months 1 to 12 pass, in dates from 1900 up to the current month; input of
    /// four characters or fewer fails.
    /// </summary>
    public static  bool CheckValid(string input, out int year, out int month)
    {
        if (input.Length > 4 &&
            int.TryParse(input.Substring(0, 4), out year) &&
            int.TryParse(input.Substring(4), out month))
        {
            DateTime now = DateTime.Now;
            if (month < 1 || month > 12)
            {
                return false;
            }

            if (year > now.Year)
            {
                return false;
            }

            if (year < 1900)
            {
                return false;
            }

            if (year == now.Year && month > now.Month)
            {
                return false;
            }

            return true;
        }

        // Reached when parsing fails or the input is too short; out parameters must be assigned
        // before returning.
        year = 0;
        month = 0;
        return false;
    }

    void MessageDialog(string content, System.Action onSuccess = null)
    {
        ModalObject m = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
        m.OnInit((component, OnSuccess, OnFailure) =>
        {
            component["title"].GetComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Confirm);
            component["label"].GetComponent<Text>().text = content;
        });

        if (onSuccess != null)
        {
            m.OnSuccess((component) => { onSuccess(); });
        }

        m.ShowPopup();
    }

}

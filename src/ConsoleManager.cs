/*
 * Holds Inspector-wired console UI (log label, buttons, input field, scroll view) and a queue of
 * log strings, and exposes Unity's log messages as a UniRx stream; ConsoleManagerStartup is an
 * empty class.
 */
using System;
using biscuit.Utils;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using UniRx;

public class ConsoleManagerStartup 
{
    
}

public class ConsoleManager : SingletonMonoBehaviour<ConsoleManager>
{
    [SerializeField]
    private Text label;
    [SerializeField]
    private Button stackTrace;
    [SerializeField]
    private Button clearLog;
    [SerializeField]
    private Button console;
    [SerializeField]

    private InputField input;
    [SerializeField]
    private Button send;
    [SerializeField]
    private ScrollRect scroll;
    [SerializeField]
    private GameObject consoleBase;
    [SerializeField]
    RectTransform basePanel;

    private bool showConsole = false;
    private bool includeStackTrace;
    private Queue<string> log = new Queue<string>();

    public class LogCallback
    {
        public string Condition;
        public string StackTrace;
        public LogType LogType;
    }
    /// <summary>
    /// Each subscription adds a handler to Application.logMessageReceived, and disposing it removes
    /// that handler; every message is packed into a new LogCallback holding its condition, stack
    /// trace and log type.
    /// </summary>
    public static IObservable<LogCallback> LogCallbackAsObservable()
    {
        return Observable.FromEvent<Application.LogCallback, LogCallback >(
               h => (condition, stackTrace, type) =>h(new LogCallback (){Condition=condition, StackTrace = stackTrace, LogType = type  }),
               h => Application.logMessageReceived += h,
               h => Application.logMessageReceived -= h);
    }
}

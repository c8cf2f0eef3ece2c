/*
 * Extends the interpreter with test commands through InitExt: three log their first raw argument,
 * one logs a fixed message and one makes the process wait one second.
 */
using UnityEngine;
using System.Collections;
using Elranix;

public class InterpreterExtTest : Elranix.Interpreter {

    public InterpreterExtTest()
        : base()
    {

    }

    protected override void InitExt()
    {
        this.AddCommand("test", Command_Test);
        this.AddCommand("coroutine_test", Command_CoroutineTest);
        this.AddCommand("hogea", Command_HogeA);
        this.AddCommand("hogeb", Command_HogeB);
        this.AddCommand("hogec", Command_HogeC);
    }

    void Command_HogeA(Process process, ArgsStack args)
    {
        Debug.Log(args.RawString(0));
    }
    void Command_HogeB(Process process, ArgsStack args)
    {
        Debug.Log(args.RawString(0));
    }
    void Command_HogeC(Process process, ArgsStack args)
    {
        Debug.Log(args.RawString(0));
    }

    void Command_Test(Process process, ArgsStack args)
    {
        Debug.Log("TEST!!!!!");
    }
    
    /// <summary>
    /// Setting process.coroutine makes the interpreter's process loop wait until WaitOneSecond
    /// finishes before it moves to the next line.
    /// </summary>
    void Command_CoroutineTest(Process process, ArgsStack args)
    {
        process.coroutine = WaitOneSecond();
    }

    IEnumerator WaitOneSecond()
    {
        Debug.Log("START WAITING");
        yield return new WaitForSeconds(1);
        Debug.Log("WAIT ENDED");
    }

}

/*
 * Defines the script commands. Each command receives the running Process and the ArgsStack of the
 * current line; process.ptr indexes that line in the interpreter's source. Block openers such as
 * if, switch, loop, while, fork and randswitch move ptr by scanning forward. They count nested
 * openers and closers until the depth drops to zero. Loop, while and sub push onto
 * process.ptrStack, and endloop, endwhile and endfunction pop it, so pushes and pops must pair up.
 * Fast, Skip and Undo all repeat Execute, except for Wait, whose Skip does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Elranix.Command
{
    /// <summary>
    /// Base for every command. It is built either with an interpreter accessor, which subclasses
    /// use to reach the source and control processes, or with a delegate that Execute calls. A
    /// delegate-built command has no accessor, so _src is unusable from it.
    /// </summary>
    public class BaseCommand
    {
        #region Fields
        protected IInterpreterAccessor clc;
        /// <summary>
        /// Set only by the delegate constructor. Execute does nothing while it is null.
        /// </summary>
        private event Action<Process, ArgsStack> _method;
        #endregion
        /// <summary>
        /// The script lines being run, indexed by process.ptr. Command() on a line gives its
        /// command name, which the scanning loops below compare.
        /// </summary>
        protected SequenceSource _src { get { return clc.source; } }

        public BaseCommand(IInterpreterAccessor interpreter)
        {
            clc = interpreter;
        }

        public BaseCommand(Action<Process, ArgsStack> method)
        {
            _method += method;
        }

        public virtual void Execute(Process process, ArgsStack args)
        {
            if(_method != null)
                _method(process, args);
        }
        public virtual void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public virtual void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public virtual void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    #region Command Class

    public class Case : BaseCommand
    {
        public Case(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Executing a case line moves ptr forward to the endswitch that closes the enclosing
            // switch. Nested switch lines raise the depth so their endswitch lines do not stop the
            // scan. For case, switch, endswitch, endswitch the depth goes 1, 2, 1, 0, and ptr
            // stops on the second endswitch.
            int c = 1;
            while (0 < c)
            {
                process.ptr++;
                if ("switch" == _src[process.ptr].Command())
                    c++;
                if ("endswitch" == _src[process.ptr].Command())
                    c--;
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Console : BaseCommand
    {
        public Console(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Sends the first argument's evaluated, trimmed text to the interpreter's Error
            // output.
            clc.Error(args[0].ToString(process.heap));
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Dump : BaseCommand
    {
        public Dump(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Else : BaseCommand
    {
        public Else(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Executing an else line skips its branch: ptr moves to the matching endif. Each
            // nested if raises the depth, so inner endif lines are passed over.
            int c = 1;
            while (0 < c)
            {
                process.ptr++;
                if ("if" == _src[process.ptr].Command())
                    c++;
                else if ("endif" == _src[process.ptr].Command())
                    c--;
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class End : BaseCommand
    {
        public End(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Ends the script: this process is flagged and removed by name, then Finish receives
            // the first argument, or an empty string when there is none.
            process.kill = true;
            clc.RemoveProcess(process.name);
            clc.Finish(args.String(0, string.Empty));
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndFork : BaseCommand
    {
        public EndFork(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Same as End but without calling Finish, so only this process stops.
            process.kill = true;
            clc.RemoveProcess(process.name);
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndFunction : BaseCommand
    {
        public EndFunction(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Undoes both pushes made by Sub. ptr returns to the calling sub line and the call's
            // local heap is dropped in favor of the one beneath it.
            process.ptr = process.ptrStack.Pop();
            process.heap = process.heap.Pop();
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndIf : BaseCommand
    {
        public EndIf(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndLoop : BaseCommand
    {
        public EndLoop(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // ptrStack holds the index of the loop line. Setting ptr one below it means the next
            // advance lands on that loop line again, which re-tests and decrements its counter.
            process.ptr = process.ptrStack.Pop() - 1;
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndRandSwitch : BaseCommand
    {
        public EndRandSwitch(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndSkip : BaseCommand
    {
        public EndSkip(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Puts the interpreter back into RUN mode.
            clc.SetMode(Interpreter.MODE.RUN);
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndSwitch : BaseCommand
    {
        public EndSwitch(IInterpreterAccessor accessor) : base(accessor) { }

        /// <summary>
        /// Marker only: Switch and Case find this line by scanning, so executing it changes
        /// nothing.
        /// </summary>
        public override void Execute(Process process, ArgsStack args)
        {
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class EndWhile : BaseCommand
    {
        public EndWhile(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Returns to one line before the while that pushed its index, so that while
            // re-evaluates its condition and pushes itself again.
            process.ptr = process.ptrStack.Pop() - 1;
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Fork : BaseCommand
    {
        public Fork(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {

            // The new process starts at the line after fork, is named by the first argument and
            // receives this process's current heap object. This process then jumps to the matching
            // endfork, so the block body runs only in the new process. The new process ends itself
            // when it reaches that endfork.
            clc.AddProcess(new Process(process.ptr + 1, args.String(0), process.heap));

            int c = 1;
            while (0 < c)
            {
                process.ptr++;
                if ("fork" == _src[process.ptr].Command())
                    c++;
                else if ("endfork" == _src[process.ptr].Command())
                    c--;
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Function : BaseCommand
    {
        public Function(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // A function definition met in the normal flow is skipped. The scan begins with the
            // function line itself and stops at the first endfunction, without counting nesting.
            while ("endfunction" != _src[process.ptr].Command())
                process.ptr++;
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Global : BaseCommand
    {
        public Global(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // With a parent heap, for example inside a function body where Sub pushed a local
            // heap, the argument is evaluated one level up, so its effects land outside the local
            // scope. At the outermost level there is no parent, and the current heap is used.
            if (process.heap.parent != null)
            {
                args.Calc(0, process.heap.parent);
            }
            else
            {
                args.Calc(0, process.heap);
            }

        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Goto : BaseCommand
    {
        public Goto(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // A label missing from labelPtrDict is ignored and execution carries on normally. A
            // known label sets ptr to the index stored for it.
            var label = args.String(0);
            if (!clc.labelPtrDict.ContainsKey(label))
            {
                return;
            }
            process.ptr = clc.labelPtrDict[label];
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class If : BaseCommand
    {
        public If(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Any nonzero int runs the true branch. The value is converted to int first, so 0.5
            // truncates to 0 and counts as false.
            if (args.Int(0) != 0)
                return;

            // Only a false condition scans. An else counts only at depth 1, so an else belonging
            // to a nested if is passed over. ptr ends on this if's own else or on its endif.
            int c = 1;
            while (0 < c)
            {
                process.ptr++;
                if ("if" == _src[process.ptr].Command())
                    c++;
                else if ("endif" == _src[process.ptr].Command())
                    c--;
                else if ("else" == _src[process.ptr].Command() && c == 1)
                    break;
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class KillFork : BaseCommand
    {
        public KillFork(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Removes the process named by the first argument, whichever process that is.
            clc.RemoveProcess(args.String(0));
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Loop : BaseCommand
    {
        public Loop(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // The counter is keyed by this loop's line index, so each loop line has its own
            // counter and the jump back from EndLoop finds it again. The first argument sets it
            // only on the first pass.
            string key = "__loopstack__" + process.ptr + "__";
            if (!process.heap.Defined(key))
                process.heap.Set(key, new NumberLiteral((object)args.Int(0)));

            // This line is pushed on every pass. EndLoop pops it to jump back, and the exit branch
            // below pops it before leaving.
            process.ptrStack.Push(process.ptr);
            int num = (int)process.heap.Get(key).Value(process.heap);
            // Trace for loop 2: the first pass sets 2 and stores 1, the second pass stores 0, and
            // the third pass finds 0 and exits. The body therefore runs twice, once per unit of
            // the argument.
            if (0 != num)
            {
                num--;
                process.heap.Set(key, new NumberLiteral((object)num));
            }
            else
            {
                // Unsetting the counter lets this loop start again with a fresh count if execution
                // reaches it later.
                process.heap.Unset(key);
                int c = 1;
                while (0 < c)
                {
                    process.ptr++;
                    if ("loop" == _src[process.ptr].Command())
                        c++;
                    else if ("endloop" == _src[process.ptr].Command())
                        c--;
                }
                process.ptrStack.Pop();
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class RandSwitch : BaseCommand
    {
        public RandSwitch(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // While scanning to the matching endrandswitch, each rate line at depth 1 adds its
            // weight and line index, and the weights are summed into max. Rate lines inside nested
            // randswitch blocks raise no entry.
            int c = 1;
            List<RandomSwitchStruct> randomSwitchStructList = new List<RandomSwitchStruct>();
            float max = 0f;
            while (0 < c)
            {
                process.ptr++;
                if ("randswitch" == _src[process.ptr].Command())
                    c++;
                if ("endrandswitch" == _src[process.ptr].Command())
                    c--;
                if (c == 1 && "rate" == _src[process.ptr].Command())
                {
                    float rate = _src[process.ptr].args[0].FloatValue(process.heap);
                    max += rate;
                    randomSwitchStructList.Add(new RandomSwitchStruct(rate, process.ptr));
                }
            }

            // A random float between 0 and max has each weight subtracted in order, and the first
            // weight that drives it below zero is chosen. With rates 1 and 3 (max 4), 0.5 picks
            // the first line, and 2.5 picks the second (2.5-1=1.5, then 1.5-3=-1.5). If no weight
            // makes it negative, ptr stays on endrandswitch.
            float random = UnityEngine.Random.Range(0, max);
            for (int index = 0; index < randomSwitchStructList.Count; ++index)
            {
                random -= randomSwitchStructList[index].rate;
                if (random < 0)
                {
                    process.ptr = randomSwitchStructList[index].ptr;
                    return;
                }
            }


        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }

		/// <summary>
		/// Weight and source line index of one rate line found at depth 1.
		/// </summary>
		private struct RandomSwitchStruct
		{
			public float rate;
			public int ptr;

			public RandomSwitchStruct(float r, int p)
			{
				this.rate = r;
				this.ptr = p;
			}
		}
    }

    public class Rate : BaseCommand
    {
        public Rate(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Executing a rate line ends the branch that came before it: ptr moves to the
            // endrandswitch that closes the enclosing block. Nested randswitch lines raise the
            // depth so their closers are passed over.
            int c = 1;
            while (0 < c)
            {
                process.ptr++;
                if ("randswitch" == _src[process.ptr].Command())
                    c++;
                if ("endrandswitch" == _src[process.ptr].Command())
                    c--;

            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Set : BaseCommand
    {
        public Set(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Evaluates the first argument in the current heap. Only the effects of that
            // evaluation matter; the result is discarded.
            args.Calc(0);
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Sub : BaseCommand
    {
        public Sub(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Functions are looked up by raw name plus argument count, not counting the name
            // itself. Calling add with two values uses the key add__2__, so each name can have one
            // definition per argument count. An unknown key logs an error and the call is skipped.
            string key = args.RawString(0, false) + "__" + (args.Count - 1) + "__";
            if (!clc.functionPtrDict.ContainsKey(key))
            {
                clc.Error(args.RawString(0, false) + " 関数は定義されていないか、引数の数が異なります");
                return;
            }

            // The return line and a new local heap are pushed before the jump, and EndFunction
            // pops both.
            process.ptrStack.Push(process.ptr);
            process.heap = process.heap.Push();
            process.ptr = clc.functionPtrDict[key];
            for (int index = 1; index < args.Count; ++index)
            {
                // After the jump, _src[process.ptr] is the definition line. Its argument at the
                // same index names the parameter that receives this call's value.
                string validRawString = _src[process.ptr].args[index].arg;

				string pureRawString;
				// A parameter declared with ':' takes the caller's argument through RawString:
				// evaluated if the caller's text also starts with ':', otherwise the text as
				// written. Any other parameter takes the caller's evaluated value. The ':' is
				// stripped from the stored parameter name.
				if (validRawString.StartsWith(":"))
				{
					validRawString = validRawString.TrimStart(':');
					pureRawString = args.RawString(index, false);
				}
				else
				{
					pureRawString = args.String(index);
				}
				
                float result;
				Token literal;
                // Text that parses as a float becomes a NumberLiteral and anything else a
                // StringLiteral. '3' is stored as the number 3 and 'abc' as a string.
                if (float.TryParse(pureRawString, out result))
                {
					literal = new NumberLiteral(result);
                }
                else
                {
					literal = new StringLiteral(pureRawString);
                }
				// Parameters are written straight into the heap pushed above, so they exist only
				// for this call.
				process.heap.heap.Add(validRawString, literal);
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Switch : BaseCommand
    {
        public Switch(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Scans for a case line at depth 1 whose evaluated first argument equals the switch
            // value as text; both sides are trimmed and compared case-sensitively. Finding one
            // sets num to 0 and stops with ptr on that case. Nested switch lines raise the depth
            // so their cases are ignored. With no match, the scan ends on the matching endswitch.
            int num = 1;
            string str = args.String(0);
            while (0 < num)
            {
                process.ptr++;
                if ("switch" == _src[process.ptr].Command())
                    ++num;
                if ("endswitch" == _src[process.ptr].Command())
                    --num;
                if (num == 1 && ("case" == _src[process.ptr].Command() && str == _src[process.ptr].args[0].StringValue(process.heap)))
                    num = 0;
            }
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Trigger : BaseCommand
    {
        public Trigger(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Hands the process and the whole argument list to the interpreter's Trigger.
            clc.Trigger(process, args);
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Skip(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
    }

    public class Wait : BaseCommand
    {
        public Wait(IInterpreterAccessor accessor) : base(accessor) { }

        public override void Execute(Process process, ArgsStack args)
        {
            // Stores a coroutine that waits for the first argument's number of seconds on the
            // process. This method only stores it and does not start it.
            process.coroutine = this.WaitProcess(args.Float(0));
        }
        public override void Fast(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        /// <summary>
        /// In skip mode the wait is dropped: no coroutine is set, so execution can continue without
        /// pausing.
        /// </summary>
        public override void Skip(Process process, ArgsStack args)
        {
        }
        public override void Undo(Process process, ArgsStack args)
        {
            Execute(process, args);
        }
        protected System.Collections.IEnumerator WaitProcess(float t)
        {
            yield return new UnityEngine.WaitForSeconds(t);
        }
    }

	public class While : BaseCommand
	{
		public While (IInterpreterAccessor accessor): base (accessor) {}

		public override void Execute (Process process, ArgsStack args)
		{
			// The while line is pushed before every test. When the condition is nonzero, the body
			// runs and EndWhile pops that entry to jump back. When it is zero, ptr scans to the
			// matching endwhile and the entry is popped here, keeping the stack balanced. As with
			// If, 0.9 truncates to 0 and ends the loop.
			process.ptrStack.Push (process.ptr);
			if (args.Int (0) != 0) {
				return;
			}
			int num = 1;
			while (0 < num) {
				process.ptr++;
				if ("while" == _src [process.ptr].Command ()) {
					num++;
				} else if ("endwhile" == _src [process.ptr].Command ()) {
					num--;
				}
			}
			process.ptrStack.Pop();
		}
		public override void Fast (Process process, ArgsStack args)
		{
			Execute (process, args);
		}
		public override void Skip (Process process, ArgsStack args)
		{
			Execute (process, args);
		}
		public override void Undo (Process process, ArgsStack args)
		{
			Execute (process, args);
		}
	}
    #endregion
}

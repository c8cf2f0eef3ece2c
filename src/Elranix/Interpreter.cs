/*
 * Runs a script as Unity coroutines. Init registers the built-in commands by keyword, and Run
 * scans the loaded source for function, label and skip markers before starting a "main" process on
 * the root heap. Each process steps a pointer through source lines, waiting while it is disabled
 * or the interpreter is paused. Solve sends the current line to a registered command, ignores a
 * label, or calls a user function through the "sub" command, and the mode chooses between Execute,
 * Fast and Skip. Init must run before SetDefaultRegister and Run, since it creates the tables they
 * use.
 */
namespace Elranix
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using Command;

    public class Interpreter : MonoBehaviour
    {
        
        /// <summary>
        /// RUN calls each command's Execute, FAST its Fast and SKIP its Skip; see Solve.
        /// </summary>
        public enum MODE
        {
            RUN, FAST, SKIP,
        }

        protected MODE _mode;

        /// <summary>
        /// Created on first use by LoadText or LoadCSV; Run returns without doing anything while it
        /// is null.
        /// </summary>
        protected SequenceSource _source;
        /// <summary>
        /// Running coroutines keyed by process name, so a name has at most one routine in the
        /// table.
        /// </summary>
        private Dictionary<string, IEnumerator> _routineDict;
        /// <summary>
        /// Start line of each user function, keyed by name plus argument count, e.g. "move__2__"
        /// for a function line whose first argument is move followed by two more arguments.
        /// </summary>
        private Dictionary<string, int> _functionPtrDict;
        /// <summary>
        /// Line index of each "name:" label, stored without the trailing colon.
        /// </summary>
        private Dictionary<string, int> _labelPtrDict;
        private Dictionary<string, BaseCommand> _commandDict;
        /// <summary>
        /// Values written into the root heap each time Run starts the main process.
        /// </summary>
        private Dictionary<string, Token> _defaultRegisterDict;
        /// <summary>
        /// Index of the "skip:" line found by Preserve; a positive value switches the interpreter
        /// to SKIP mode when Run starts.
        /// </summary>
        protected int skipTo;

        protected Heap _rootHeap;

        /// <summary>
        /// Checked by every process before each line; PauseProcess and ResumeProcess toggle it.
        /// </summary>
        protected bool pause;

        public event System.Action<string> onFinish;
        public event System.Action<string> onError;
        public event System.Action<int> onProcess;
        public event System.Action<ArgsStack, IProcess> onTrigger;

        public void LoadText(string src)
        {
            if(this._source == null)
            {
                this._source = new SequenceSource();
            }
            this._source.Load(src);
        }

        public void LoadCSV(string src)
        {
            if (this._source == null)
            {
                this._source = new SequenceSource();
            }
            this._source.LoadCSV(src);
        }

        /// <summary>
        /// Integers are stored as float NumberLiterals.
        /// </summary>
        public void SetDefaultRegister(string key, int value)
        {
            this.SetDefaultRegister(key, (float)value);
        }

        public void SetDefaultRegister(string key, float value)
        {
            this.SetDefaultRegister(key, new NumberLiteral(value));
        }

        public void SetDefaultRegister(string key, string value)
        {
            this.SetDefaultRegister(key, new StringLiteral(value));
        }

        /// <summary>
        /// Replaces an existing entry instead of throwing on a duplicate key.
        /// </summary>
        public void SetDefaultRegister(string key, Token token)
        {
            if (this._defaultRegisterDict.ContainsKey(key))
            {
                this._defaultRegisterDict[key] = token;
            }
            else
            {
                this._defaultRegisterDict.Add(key, token);
            }
        }
        
        /// <summary>
        /// Adding no-op handlers first lets Error, Finish, Trigger and the process loop raise these
        /// events without null checks even when nobody subscribes.
        /// </summary>
        public void Init()
        {
            this._mode = MODE.RUN;

            onFinish += arg => { };
            onError += arg => { };
            onProcess += arg => { };
            onTrigger += (arg1, arg2) => { };

            this._functionPtrDict = new Dictionary<string, int>();
            this._labelPtrDict = new Dictionary<string, int>();
            this._routineDict = new Dictionary<string, IEnumerator>();
            this._defaultRegisterDict = new Dictionary<string, Token>();
            this._commandDict = new Dictionary<string, BaseCommand>();
            this._rootHeap = new Heap();
            // Each built-in command gets its own InterpreterAccessor wrapping this interpreter.
            this.AddCommand("global", new Global(new InterpreterAccessor(this)));
            this.AddCommand("set", new Set(new InterpreterAccessor(this)));
            this.AddCommand("end", new End(new InterpreterAccessor(this)));

            this.AddCommand("if", new If(new InterpreterAccessor(this)));
            this.AddCommand("else", new Else(new InterpreterAccessor(this)));
            this.AddCommand("endif", new EndIf(new InterpreterAccessor(this)));

            this.AddCommand("while", new While(new InterpreterAccessor(this)));
            this.AddCommand("endwhile", new EndWhile(new InterpreterAccessor(this)));

            this.AddCommand("function", new Function(new InterpreterAccessor(this)));
            this.AddCommand("endfunction", new EndFunction(new InterpreterAccessor(this)));
            this.AddCommand("sub", new Sub(new InterpreterAccessor(this)));

            this.AddCommand("loop", new Loop(new InterpreterAccessor(this)));
            this.AddCommand("endloop", new EndLoop(new InterpreterAccessor(this)));

            this.AddCommand("fork", new Fork(new InterpreterAccessor(this)));
            this.AddCommand("endfork", new EndFork(new InterpreterAccessor(this)));
            this.AddCommand("killfork", new KillFork(new InterpreterAccessor(this)));

            this.AddCommand("switch", new Switch(new InterpreterAccessor(this)));
            this.AddCommand("case", new Case(new InterpreterAccessor(this)));
            this.AddCommand("endswitch", new EndSwitch(new InterpreterAccessor(this)));

            this.AddCommand("randswitch", new RandSwitch(new InterpreterAccessor(this)));
            this.AddCommand("rate", new Rate(new InterpreterAccessor(this)));
            this.AddCommand("endrandswitch", new EndRandSwitch(new InterpreterAccessor(this)));

            // Registered as a command, so Solve sends a "skip:" line to EndSkip instead of
            // treating it as a label, even though it ends with a colon.
            this.AddCommand("skip:", new EndSkip(new InterpreterAccessor(this)));

            this.AddCommand("goto", new Goto(new InterpreterAccessor(this)));
            this.AddCommand("wait", new Wait(new InterpreterAccessor(this)));
            
            this.AddCommand("trigger", new Trigger(new InterpreterAccessor(this)));

            this.AddCommand("console", new Console(new InterpreterAccessor(this)));
            this.AddCommand("dump", new Dump(new InterpreterAccessor(this)));

            // Runs after the built-ins, so a subclass key that repeats a built-in keyword throws
            // from AddCommand.
            this.InitExt();
        }

        /// <summary>
        /// Hook for subclasses to register extra commands with AddCommand.
        /// </summary>
        protected virtual void InitExt()
        {

        }

        /// <summary>
        /// Dictionary.Add throws if the key is already registered, so this cannot replace a
        /// command.
        /// </summary>
        protected void AddCommand(string key, BaseCommand command)
        {
            this._commandDict.Add(key, command);
        }
        /// <summary>
        /// Wraps a plain method in a BaseCommand, as InterpreterExtTest does for its test commands.
        /// </summary>
        protected void AddCommand(string key, System.Action<Process, ArgsStack> command)
        {
            this._commandDict.Add(key, new BaseCommand(command));
        }

        /// <summary>
        /// Returns null for an unknown keyword instead of throwing.
        /// </summary>
        protected BaseCommand GetCommand(string key)
        {
            if (!this._commandDict.ContainsKey(key))
            {
                return null;
            }
            return this._commandDict[key];
        }

        /// <summary>
        /// Only raises onError; nothing here stops the calling process.
        /// </summary>
        public void Error(string str)
        {
            this.onError(str);
        }

        public void Finish(string arg)
        {
            this.onFinish(arg);
        }

        public void Trigger(Process process, ArgsStack args)
        {
            this.onTrigger(args, process);
        }
        public void SetMode(MODE mode)
        {
            this._mode = mode;
        }

        /// <summary>
        /// Preserve has to fill the function and label tables before any line runs, and the default
        /// registers go through Heap.Set into the root heap, overwriting keys already there.
        /// </summary>
        public virtual void Run()
        {
            if(this._source == null)
            {
                return;
            }

            this.Preserve(this._source);

            // skipTo stays 0 when there is no "skip:" line or it is the first line, and the mode
            // is then left unchanged.
            if (0 < this.skipTo)
            {
                this.SetMode(MODE.SKIP);
            }
            
            var p = new Process(0, "main");
            p.heap = this._rootHeap;
            foreach(var key in this._defaultRegisterDict.Keys)
            {
                p.heap.Set(key, this._defaultRegisterDict[key]);
            }
            this.AddProcess(p);
        }

        /// <summary>
        /// One pass over the whole source; a repeated function name with the same argument count,
        /// or a repeated label, throws from Dictionary.Add. "skip:" is tested before the generic
        /// colon check so it is not recorded as a label named skip.
        /// </summary>
        private void Preserve(SequenceSource src)
        {
            for (int i = 0; i < src.Length(); i++)
            {
                if ("function" == src[i].Command())
                {
                    this._functionPtrDict.Add(src[i].args[0].arg + "__" + (src[i].args.Count - 1) + "__", i);
                }
                else if ("skip:" == src[i].Command())
                {
                    this.skipTo = i;
                }
                else if(src[i].Command().EndsWith(":"))
                {
                    this._labelPtrDict.Add(src[i].Command().TrimEnd(":"[0]), i);
                }
            }
        }

        public void AppendPreserve(SequenceSource src)
        {
            var l = this._source.Length();
            for (int i = 0; i < src.Length(); i++)
            {
                this._source.Append(src[i]);

                if ("function" == src[i].Command())
                {
                    this._functionPtrDict.Add(src[i].args[0].arg + "__" + (src[i].args.Count - 1) + "__", l + i);
                }
                else if ("set" == src[i].Command())
                {
                    src[i].args[0].Calc(this._rootHeap);
                }
                else if ("global" == src[i].Command())
                {
                    src[i].args[0].Calc(this._rootHeap);
                }
            }
        }

        private void AddProcess(Process proc)
        {
            // Processing is a lazy iterator, so creating it runs nothing until StartCoroutine.
            var routine = this.Processing(proc);
            // A new process with an existing name replaces the old one, whose coroutine is stopped,
            // so its end cannot stop the new routine stored under that name.
            if (this._routineDict.ContainsKey(proc.name))
            {
                base.StopCoroutine(this._routineDict[proc.name]);
                this._routineDict.Remove(proc.name);
            }
            this._routineDict.Add(proc.name, routine);
            base.StartCoroutine(routine);
        }

        /// <summary>
        /// Does nothing for a name that has no routine.
        /// </summary>
        private void RemoveProcess(string procces_name)
        {
            if (!this._routineDict.ContainsKey(procces_name))
            {
                return;
            }
            base.StopCoroutine(this._routineDict[procces_name]);
        }

        public void ResumeProcess()
        {
            this.pause = false;
        }
        
        public void PauseProcess()
        {
            this.pause = true;
        }

        /// <summary>
        /// A kill set by a command takes effect at the next loop test, after any coroutine that
        /// command started has finished.
        /// </summary>
        private IEnumerator Processing(Process process)
        {
            while (process.ptr < this._source.Length() && !process.kill)
            {
                while (!process.enable)
                {
                    //停止状態なら何もしない
                    yield return null;
                }

                while (this.pause)
                {
                    //全体一時停止なら何もしない
                    yield return null;                    
                }

                // Reports the index of the line about to be solved.
                onProcess(process.ptr);

                this.Solve(process);

                // A command that needs time sets process.coroutine; the process waits for it and
                // clears it so the next line does not start it again.
                if(process.coroutine != null)
                {
                    yield return StartCoroutine(process.coroutine);
                    process.coroutine = null;
                }

                // Advanced after every line, including lines whose command changed ptr, so
                // execution continues one line past the index a command stores.
                process.ptr++;
            }

            // Reached when the loop ends; the routine then stops its own entry in the table.
            this.RemoveProcess(process.name);

        }

        /// <summary>
        /// Checks registered commands first, then labels, then user functions; anything else raises
        /// an error and the process moves on. A function call is rewritten as a "sub" command whose
        /// first argument is the called name followed by the call's own arguments. The function key
        /// is the command name plus s.Length(), matched against the argument count Preserve stored.
        /// </summary>
        protected void Solve(Process process)
        {
            var s = this._source[process.ptr];
            if (this._commandDict.ContainsKey(s.Command()))
            {
                if (this._mode == MODE.RUN)
                {
                    this._commandDict[s.Command()].Execute(process, new ArgsStack(s.Command(), process.heap, s.args));
                }
                else if (this._mode == MODE.FAST)
                {
                    this._commandDict[s.Command()].Fast(process, new ArgsStack(s.Command(), process.heap, s.args));
                }
                else if (this._mode == MODE.SKIP)
                {
                    this._commandDict[s.Command()].Skip(process, new ArgsStack(s.Command(), process.heap, s.args));
                }
            }
            else if (this._labelPtrDict.ContainsKey(s.Command().TrimEnd(":"[0])))
            {
                //何もしない(飛ばす)
            }
            else if (this._functionPtrDict.ContainsKey(s.Command() + "__" + s.Length() + "__"))
            {
                var args = new List<Argument>();
                args.Add(new Argument(s.Command()));
                for (int i = 0; i < s.args.Count; i++)
                {
                    args.Add(s.args[i]);
                }

                if (this._mode == MODE.RUN)
                {
                    this._commandDict["sub"].Execute(process, new ArgsStack("sub", process.heap, args));
                }
                else if (this._mode == MODE.FAST)
                {
                    this._commandDict["sub"].Fast(process, new ArgsStack("sub", process.heap, args));
                }
                else if (this._mode == MODE.SKIP)
                {
                    this._commandDict["sub"].Skip(process, new ArgsStack("sub", process.heap, args));
                }
            }
            else
            {
                this.Error("Interpreter :: invalid command : " + s.Command() + "__" + s.Length() + "__");
            }
        }

        /// <summary>
        /// Looks only at the root heap, so variables in a process's child scope are not visible.
        /// Returns null for a missing key, otherwise the token's value evaluated against the root
        /// heap.
        /// </summary>
        public float? HeapValue(string key)
        {
            var t = this._rootHeap.Get(key);
            if (t == null)
            {
                return null;
            }
            return t.Value(this._rootHeap);
        }

        public override string ToString()
        {
            return this._source.ToString();
        }

        /// <summary>
        /// Text of a single source line, e.g. for the index reported by onProcess.
        /// </summary>
        public string ToString(int ptr)
        {
            return this._source[ptr].ToString();
        }

        /// <summary>
        /// Handed to every built-in command so it can read the source, jump tables and root heap,
        /// and can start or stop processes, change the mode or solve a line.
        /// </summary>
        protected class InterpreterAccessor : IInterpreterAccessor
        {
            private Interpreter _p;

            public InterpreterAccessor(Interpreter _p)
            {
                this._p = _p;
            }

            public Interpreter interpreter { get { return this._p; } }
            public SequenceSource source { get { return this._p._source; } }
            public Dictionary<string, int> functionPtrDict { get { return this._p._functionPtrDict; } }
            public Dictionary<string, int> labelPtrDict { get { return this._p._labelPtrDict; } }
            public Heap rootHeap { get { return this._p._rootHeap; } }

            public void AddProcess(Process proc)
            {
                this._p.AddProcess(proc);
            }

            public void RemoveProcess(string procces_name)
            {
                this._p.RemoveProcess(procces_name);
            }

            public void Error(string message)
            {
                this._p.Error(message);
            }

            public void Trigger(Process process, ArgsStack args)
            {
                this._p.Trigger(process, args);
            }

            public void Finish(string message)
            {
                this._p.Finish(message);
            }

            public void SetMode(Interpreter.MODE mode)
            {
                this._p.SetMode(mode);
            }

            public void Solve(Process process)
            {
                this._p.Solve(process);
            }
        }

    }
}

/*
 * Bundles a command's name, its argument list and the heap that argument values are evaluated
 * against. Commands can then read each argument as a bool, int, float or string without passing
 * the heap themselves. Each typed getter forwards to the matching Argument method with the stored
 * heap. The overloads that take a default return it when the index is past the end of the list, so
 * trailing arguments can be left out.
 */
using System.Collections.Generic;

namespace Elranix
{
    public class ArgsStack
    {
        string _command;
        List<Argument> _args;
        Heap _heap;

        public ArgsStack(string cmd, Heap heap, List<Argument> args)
        {
            _command = cmd;
            _heap = heap;
            _args = args;
        }

        public Argument this[int index] { get { return _args[index]; } }
        public string command { get { return _command; } }
        public int Count { get { return _args.Count; } }

        /// <summary>
        /// Evaluates the argument only for its effect on the heap and discards the result. The
        /// overload below evaluates against a heap chosen by the caller; Global uses it to reach
        /// the parent heap.
        /// </summary>
        public void Calc(int index) { _args[index].Calc(_heap); }

        public void Calc(int index, Heap heap) { _args[index].Calc(heap); }

        public bool Bool(int index) { return _args[index].BoolValue(_heap); }

        public int Int(int index) { return _args[index].IntValue(_heap); }

        public float Float(int index) { return _args[index].FloatValue(_heap); }

        public string String(int index) { return _args[index].StringValue(_heap); }

        public string RawString(int index, bool withoutSplit = false) { return _args[index].RawStringValue(_heap, withoutSplit); }

        /// <summary>
        /// Count &lt;= index means the argument was not given. With two arguments, Bool(2, true)
        /// returns true without reading the list, while Bool(1, true) evaluates the second
        /// argument.
        /// </summary>
        public bool Bool(int index, bool default_value)
        {
            if (Count <= index)
            {
                return default_value;
            }
            return _args[index].BoolValue(_heap);
        }

        public int Int(int index, int default_value)
        {
            if (Count <= index)
            {
                return default_value;
            }
            return _args[index].IntValue(_heap);
        }

        public float Float(int index, float default_value)
        {
            if (Count <= index)
            {
                return default_value;
            }
            return _args[index].FloatValue(_heap);
        }

        public string String(int index, string default_value)
        {
            if (Count <= index)
            {
                return default_value;
            }
            return _args[index].StringValue(_heap);
        }

        /// <summary>
        /// withoutSplit is passed through. When it is true, an argument starting with ':' is
        /// returned as its trimmed source text instead of being evaluated.
        /// </summary>
        public string RawString(int index, string default_value, bool withoutSplit = false)
        {
            if (Count <= index)
            {
                return default_value;
            }
            return _args[index].RawStringValue(_heap, withoutSplit);
        }
    }
}

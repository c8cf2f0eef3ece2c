/*
 * Holds the run state of one script process: its line pointer, name, enable and kill flags, a
 * pending coroutine, its variable heap and a stack of saved pointers. The second constructor gives
 * the process a child scope of an existing heap, so it can read and write that heap's variables.
 */
namespace Elranix
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    public class Process : IProcess
    {

        public int ptr;

        public bool enable;
        public bool kill;

        public string name;

        public IEnumerator coroutine;
        public Heap heap;
        public Stack<int> ptrStack;

        public Process(int _ptr, string _name)
        {
            this.ptr = _ptr;
            this.name = _name;
            this.ptrStack = new Stack<int>();
            this.heap = new Heap();
            this.enable = true;
            this.kill = false;
        }

        public Process(int _ptr, string _name, Heap _heap)
        {
            this.ptr = _ptr;
            this.name = _name;
            this.ptrStack = new Stack<int>();
            this.heap = _heap.Push();
            this.enable = true;
            this.kill = false;
        }

        public void Play()
        {
            this.enable = true;
        }

        public void Stop()
        {
            this.enable = false;
        }

    }
}

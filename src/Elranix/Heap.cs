/*
 * Stores named Token values in a chain of scopes, where each Heap holds its own dictionary and a
 * link to an enclosing Heap. Lookups walk from the current scope outward to the root. Set
 * overwrites the nearest scope that already has the key and otherwise adds it locally, while
 * RootSet writes at the outermost scope. Push makes a child scope and Pop clears the current one
 * and returns its parent, so the two are called in pairs around a nested region.
 */
namespace Elranix
{
    using System.Collections.Generic;

    public class Heap
    {

        /// <summary>
        /// Variables owned by this scope alone; enclosing scopes keep their own dictionaries.
        /// </summary>
        public Dictionary<string, Token> heap;
        /// <summary>
        /// Enclosing scope, or null for a root scope.
        /// </summary>
        public Heap parent;

        public Heap()
        {
            this.heap = new Dictionary<string, Token>();
            this.parent = null;
        }

        public void Clear()
        {
            if (this.heap != null)
            {
                this.heap.Clear();
            }
        }

        /// <summary>
        /// The new child starts empty but sees every key of this scope and its ancestors through
        /// lookups; this scope itself is not changed.
        /// </summary>
        public Heap Push()
        {
            Heap h = new Heap();
            h.parent = this;

            return h;
        }

        /// <summary>
        /// Entries of this scope are discarded, not just detached, so any other reference to this
        /// Heap sees them vanish. Returns null when called on a root.
        /// </summary>
        public Heap Pop()
        {
            this.heap.Clear();

            return this.parent;
        }

        public void AddWithType(string key, object obj)
        {
            // Goes through Set, so a key already defined in an enclosing scope is overwritten
            // there rather than shadowed here.
            this.Set(key, new RegisterLiteral(this, obj));
        }

        public bool Defined(string key)
        {
            for (Heap p = this; p != null; p = p.parent)
            {
                if (p.heap.ContainsKey(key))
                {
                    return true;
                }
            }
            return false;
        }

        public void RootSet(string key, Token token)
        {
            var root = this;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.Set(key, token);
        }

        /// <summary>
        /// Example: with root {x} and an empty child, child.Set("x", t) replaces x in the root,
        /// while child.Set("y", t) adds y to the child. Dictionary.Add cannot hit a duplicate here
        /// because the loop already checked this scope.
        /// </summary>
        public void Set(string key, Token token)
        {
            for (Heap p = this; p != null; p = p.parent)
            {
                if (p.heap.ContainsKey(key))
                {
                    p.heap[key] = token;
                    return;
                }
            }
            this.heap.Add(key, token);
        }

        /// <summary>
        /// Removes only the nearest definition; an outer definition of the same key then becomes
        /// visible again.
        /// </summary>
        public void Unset(string key)
        {
            for (Heap p = this; p != null; p = p.parent)
            {
                if (p.heap.ContainsKey(key))
                {
                    p.heap.Remove(key);
                    return;
                }
            }
        }

        /// <summary>
        /// Same lookup as Get: nearest scope first, null when no scope has the key.
        /// </summary>
        public Token this[string key]
        {
            get
            {
                if (this.heap.ContainsKey(key))
                {
                    return this.heap[key];
                }
                else if (this.parent != null)
                {
                    return this.parent.Get(key);
                }
                else
                {
                    return null;
                }
            }
        }

        public Token Get(string key)
        {
            if (this.heap.ContainsKey(key))
            {
                return this.heap[key];
            }
            else if (this.parent != null)
            {
                return this.parent.Get(key);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Lists this scope's entries, then appends each ancestor's dump after a separator line, so
        /// the innermost scope is printed first.
        /// </summary>
        public string Dump()
        {
            var s = string.Empty;
            foreach(var h in this.heap.Keys)
            {
                if (this.heap[h] == null)
                {
                    s += h + " : null \n";
                }
                else
                {
                    if (this.heap[h].obj == null)
                    {
                        s += h + " : " + this.heap[h].obj + "\n";
                    }
                    else
                    {
                        s += h + " : " + this.heap[h].obj + "(" + this.heap[h].GetType() + ")" + "\n";
                    }
                }
            }

            if (this.parent != null)
            {
                s += "-child/parent-------\n";
                s += this.parent.Dump();
            }

            return s;
        }

    }
}

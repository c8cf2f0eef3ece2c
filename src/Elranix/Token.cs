namespace Elranix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// A word of a parsed expression and the base of every value: Solve evaluates it against a heap,
    /// Value reads it as a number, Assignment stores a value where it names a place.
    /// </summary>
    public class Token
    {
        public object obj;

        public Token(string word)
        {
            this.obj = word;
        }

        public virtual Token Solve(Heap heap)
        {
            return this;
        }

        /// <summary>
        /// Text that is not a number reads as 0.
        /// </summary>
        public virtual float Value(Heap heap)
        {
            float f;
            return float.TryParse(this.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
        }

        /// <summary>
        /// Only a variable name, a property or an index names a place; other tokens ignore it.
        /// </summary>
        public virtual Token Assignment(Heap heap, Token value)
        {
            return value;
        }

        public override string ToString()
        {
            return this.obj == null ? string.Empty : Convert.ToString(this.obj, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Wraps a C# value: numbers and bools as numbers (true is 1), strings as strings, null as the
        /// empty string, any other object as a register.
        /// </summary>
        public static Token From(Heap heap, object value)
        {
            if (value == null) return new StringLiteral(string.Empty);
            if (value is Token) return (Token)value;
            if (value is string) return new StringLiteral(value);
            if (value is bool) return new NumberLiteral((bool)value ? 1f : 0f);
            if (value is IConvertible && !(value is char)) return new NumberLiteral(value);
            return new RegisterLiteral(heap, value);
        }
    }

    /// <summary>
    /// An operator or method applied to its operands; obj holds the operator as Parser names it.
    /// </summary>
    public class Node : Token
    {
        public List<Token> args;

        static readonly HashSet<string> methods = new HashSet<string> { "(", "\"", "new" };

        public Node(string op, Token[] args) : base(op)
        {
            this.args = new List<Token>(args);
        }

        /// <summary>
        /// The words sPrimary treats as the start of a call: an opening bracket, a quote, and the
        /// method "new", which makes an object of a type registered with TypeFactory.
        /// </summary>
        public static bool IsAcceptableMethod(string word)
        {
            return methods.Contains(word);
        }

        public override Token Solve(Heap heap)
        {
            var op = (string)this.obj;
            switch (op)
            {
                case "=": return this.args[0].Assignment(heap, this.args[1].Solve(heap).Solve(heap));
                case ":": return this.args[0].Solve(heap);
                case "\"\"": return this.args[0];
                case "new": return new RegisterLiteral(heap, TypeFactory.Create(this.args[0].ToString().Trim()));
                case ".": return From(heap, Member(Target(heap), this.args[1].ToString().Trim(), null, false));
                case "[]":
                    var list = Target(heap);
                    var index = this.args[1].Solve(heap).Solve(heap);
                    if (list is IList) return From(heap, ((IList)list)[(int)index.Value(heap)]);
                    if (list is IDictionary) return From(heap, ((IDictionary)list)[index.ToString()]);
                    return From(heap, list.ToString()[(int)index.Value(heap)].ToString());
            }
            var a = this.args[0].Solve(heap).Solve(heap);
            if (op == "u-") return new NumberLiteral(-a.Value(heap));
            if (op == "u+") return new NumberLiteral(a.Value(heap));
            if (op == "&&" && a.Value(heap) == 0) return new NumberLiteral(0f);
            if (op == "||" && a.Value(heap) != 0) return new NumberLiteral(1f);
            var b = this.args[1].Solve(heap).Solve(heap);
            float x = a.Value(heap), y = b.Value(heap);
            // Two numbers add and compare as numbers; anything else joins and compares as text.
            bool numbers = a is NumberLiteral && b is NumberLiteral;
            switch (op)
            {
                case "+": return numbers ? (Token)new NumberLiteral(x + y) : new StringLiteral(a.ToString() + b.ToString());
                case "-": return new NumberLiteral(x - y);
                case "*": return new NumberLiteral(x * y);
                case "/": return new NumberLiteral(x / y);
                case "%": return new NumberLiteral(x % y);
                case "<": return From(heap, x < y);
                case ">": return From(heap, x > y);
                case "==": return From(heap, numbers ? x == y : a.ToString() == b.ToString());
                case "!=": return From(heap, numbers ? x != y : a.ToString() != b.ToString());
                case "&&":
                case "||": return From(heap, y != 0);
            }
            throw new InvalidOperationException("Elranix :: unknown operator " + op);
        }

        /// <summary>
        /// A property or an index names a place: the value goes into the object's field or property,
        /// converted to its type, or into the list or dictionary.
        /// </summary>
        public override Token Assignment(Heap heap, Token value)
        {
            if ("." == (string)this.obj)
            {
                Member(Target(heap), this.args[1].ToString().Trim(), value.obj, true);
            }
            else if ("[]" == (string)this.obj)
            {
                var list = Target(heap);
                var index = this.args[1].Solve(heap).Solve(heap);
                if (list is IList) ((IList)list)[(int)index.Value(heap)] = value.obj;
                else ((IDictionary)list)[index.ToString()] = value.obj;
            }
            return value;
        }

        object Target(Heap heap)
        {
            return this.args[0].Solve(heap).Solve(heap).obj;
        }

        static object Member(object target, string name, object value, bool set)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            var type = target.GetType();
            var field = type.GetField(name, flags);
            var prop = field == null ? type.GetProperty(name, flags) : null;
            if (field == null && prop == null)
            {
                throw new MissingMemberException(type.Name, name);
            }
            var memberType = field != null ? field.FieldType : prop.PropertyType;
            if (!set)
            {
                return field != null ? field.GetValue(target) : prop.GetValue(target);
            }
            if (value != null && !memberType.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, memberType, CultureInfo.InvariantCulture);
            }
            if (field != null) field.SetValue(target, value); else prop.SetValue(target, value);
            return value;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var t in this.args) parts.Add(t.ToString());
            return this.obj + "(" + string.Join(", ", parts.ToArray()) + ")";
        }
    }
}

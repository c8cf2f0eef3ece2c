namespace Elranix
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A bare word of an expression: a number, else the variable of that name, else the word itself as
    /// text (so labels, names and "true" need no quotes).
    /// </summary>
    public class Literal : Token
    {
        public Literal(object word) : base(null)
        {
            this.obj = word;
        }

        string Name { get { return this.ToString().Trim(); } }

        public override Token Solve(Heap heap)
        {
            float f;
            if (float.TryParse(this.Name, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                return new NumberLiteral(f);
            }
            var value = heap.Get(this.Name);
            return value ?? new StringLiteral(this.Name);
        }

        /// <summary>
        /// Sets the variable in the nearest scope that holds it, else in the given one.
        /// </summary>
        public override Token Assignment(Heap heap, Token value)
        {
            heap.Set(this.Name, value);
            return value;
        }
    }

    public class StringLiteral : Literal
    {
        public StringLiteral(object text) : base(text == null ? string.Empty : text.ToString()) { }

        public override Token Solve(Heap heap)
        {
            return this;
        }

        public override Token Assignment(Heap heap, Token value)
        {
            return value;
        }
    }

    public class NumberLiteral : Literal
    {
        public NumberLiteral(object number) : base(Convert.ToSingle(number, CultureInfo.InvariantCulture)) { }

        public override Token Solve(Heap heap)
        {
            return this;
        }

        public override float Value(Heap heap)
        {
            return (float)this.obj;
        }

        public override Token Assignment(Heap heap, Token value)
        {
            return value;
        }
    }

    /// <summary>
    /// A C# object kept in a heap (Heap.AddWithType, or made by "new"); "." and "[]" reach its fields,
    /// properties and items.
    /// </summary>
    public class RegisterLiteral : Token
    {
        public RegisterLiteral(Heap heap, object value) : base(null)
        {
            this.obj = value;
        }
    }
}

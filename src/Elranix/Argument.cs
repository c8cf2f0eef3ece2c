/*
 * Holds one raw argument string and parses it into a Token the first time any accessor needs it,
 * then evaluates that token against a heap to get a string, number or boolean. Every accessor
 * calls Parse first, and Parse does nothing once the token is set, so each argument is parsed at
 * most once.
 */
namespace Elranix
{
    public class Argument
    {
        public string arg;
        public Token token;
            
        public Argument(string input)
        {
            arg = input;
            token = null;
        }

        public void Parse()
        {
            if (token == null)
            {
                Parser p = new Parser();
                token = p.Parse(arg);
            }
        }

        /// <summary>
        /// An argument starting with ':' is evaluated unless withoutSplit is set. Any other
        /// argument is returned as its own trimmed source text, so 'name' yields the text 'name'
        /// rather than a value looked up under it.
        /// </summary>
        public string RawStringValue(Heap heap, bool withoutSplit)
        {
            this.Parse();
            if (arg.StartsWith(":") && !withoutSplit)
            {
                return StringValue(heap).Trim();
            }
            else
            {
                return arg.Trim();
            }
        }

        public string StringValue(Heap heap)
        {
            this.Parse();
            if (token != null)
            {
                // The token is solved twice, so a first result that is itself another token is
                // resolved one step further before its object is turned into trimmed text.
                return token.Solve(heap).Solve(heap).obj.ToString().Trim();
            }
            return string.Empty;
        }

        public float FloatValue(Heap heap)
        {
            this.Parse();
            if (token != null)
            {
                return token.Solve(heap).Value(heap);
            }
            return 0f;
        }

        public int IntValue(Heap heap)
        {
            this.Parse();
            if (token != null)
            {
                return (int)token.Solve(heap).Value(heap);
            }
            return 0;
        }

        /// <summary>
        /// Compares case-insensitively: 'True' or 'TRUE' gives true, while '1', an empty string or
        /// any other text gives false.
        /// </summary>
        public bool BoolValue(Heap heap) { return "true" == StringValue(heap).ToLower(); }

        /// <summary>
        /// The right-hand argument is parsed afresh on every call instead of through its own cached
        /// token. The value is then assigned to whatever this argument's token resolves to in the
        /// given heap.
        /// </summary>
        public void Assignment(Heap heap, Argument opr)
        {
            this.Parse();
            Parser op_psr = new Parser();
            Token op = op_psr.Parse(opr.arg);

            token.Solve(heap).Assignment(heap, op);
        }

        public void Calc(Heap heap)
        {
            this.Parse();
            token.Solve(heap);
        }

        public string ToString(Heap heap)
        {
            this.Parse();
            return token.Solve(heap).ToString().Trim();
        }

        public override string ToString()
        {
            this.Parse();
            return token.ToString().Trim();
        }
    }
}

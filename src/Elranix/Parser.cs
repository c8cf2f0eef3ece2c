/*
 * Turns one expression string into a tree of Token, Node and Literal objects. Parse first sets
 * quoted text aside behind a marker word, pads every operator with tabs, rejoins multi-character
 * operators and splits on tabs into a flat token list, putting the quoted text back where the
 * markers sit. A recursive descent chain then builds the tree, one method per precedence level,
 * each calling the next tighter one and sharing a read index by ref. The levels run from
 * assignment, a leading colon, ||, &&, comparisons, + and -, and *, / and % down to unary signs,
 * property access, indexing and primaries.
 */
namespace Elranix
{
    using System.Text.RegularExpressions;
    using System.Collections.Generic;

    public class TestClass
    {
        public int x;
        public int y;
        public List<TestClass> list;
    }
    public class TestClassLiteral : ILiteral
    {

        public TestClassLiteral()
        {
            
        }

        public Token Solve()
        {
            return null;
        }

        public Token Property(Token token)
        {
            return null;
        }

        public Token Index(Token token)
        {
            return null;
        }
        
        public Token Assignment(Token token)
        {
            return null;
        }

    }
    public class Parser
    {

        public Parser()
        {

        }

        public Token Parse(string src)
        {
            var tkns = new List<Token>();

            // Turns the two-character escape backslash-n into a real newline before tokenizing.
            src = src.Replace("\\n", "\n");

            var stack = new List<string>();
            var stack2 = new List<string>();
            // Copies the source one character at a time, but each quoted run becomes quote,
            // marker, quote, with its content queued in stack2, so operator characters inside
            // strings escape the padding below. A quote preceded by a backslash does not end the
            // string, and the backslash stays in the content. Example: a+"b,c" becomes
            // a+"___QUATE___" with b,c queued.
            for (var i = 0; i < src.Length; i++)
            {
                if (src[i] == '"')
                {
                    stack.Add("\"");
                    i++;
                    var s = string.Empty;
                    for (; i < src.Length; i++)
                    {
                        if (src[i] == '"' && src[i-1] != '\\')
                        {
                            break;
                        }
                        s += src[i];
                    }
                    stack2.Add(s);
                    stack.Add("___QUATE___");
                    stack.Add("\"");
                }
                else
                {
                    stack.Add(src[i].ToString());
                }
            }
            src = string.Join(string.Empty, stack.ToArray());


            // Surrounding each operator with tabs makes tabs the only separator; == and != are
            // split here and joined again below.
            src = src.Replace(":", "\t:\t");
            src = src.Replace("&&", "\t&&\t");
            src = src.Replace("||", "\t||\t");
            src = src.Replace("=", "\t=\t");
            src = src.Replace("!", "\t!\t");
            src = src.Replace(".", "\t.\t");
            src = src.Replace("(", "\t(\t");
            src = src.Replace(")", "\t)\t");
            src = src.Replace("+", "\t+\t");
            src = src.Replace("-", "\t-\t");
            src = src.Replace("*", "\t*\t");
            src = src.Replace("/", "\t/\t");
            src = src.Replace("%", "\t%\t");
            src = src.Replace("~", "\t~\t");
            src = src.Replace("<", "\t<\t");
            src = src.Replace(">", "\t>\t");
            src = src.Replace(",", "\t,\t");
            src = src.Replace("[", "\t[\t");
            src = src.Replace("]", "\t]\t");
            src = src.Replace("\"", "\t\"\t");

            src = Regex.Replace(src, @"([a-z]+)\(", "\t$1\t(\t");
            // Rejoins decimals such as 1.5 that the "." padding split into 1, ., 5.
            src = Regex.Replace(src, @"([0-9]+)\t\.\t([0-9]+)", @"$1.$2");

            // Collapses tab runs and the whitespace around them so no empty tokens appear between adjacent operators.
            src = Regex.Replace(src, @"\s*\t[\s\t]*", "\t");
            // After the collapse, == appears as =, tab, = and != as !, tab, =; these lines join
            // each pair back into one word.
            src = src.Replace("=\t=", "==");
            src = src.Replace("!\t=", "!=");

            // Removes edge tabs so Split yields no empty first or last word.
            src = src.TrimStart("\t"[0]);
            src = src.TrimEnd("\t"[0]);

            var words = src.Split("\t"[0]);
            foreach (var word in words)
            {
                var w = word;
                // Markers are replaced in order, so the nth marker gets the nth quoted string.
                if("___QUATE___" == word)
                {
                    w = stack2[0];
                    stack2.RemoveAt(0);
                }
                tkns.Add(new Token(w));
            }
            
            var i2 = 0;
            // i2 is the shared read position; tokens left after the top-level expression are not
            // read.
            return this.sRoot(tkns, ref i2);
        }

        public Token sRoot(List<Token> input, ref int i)
        {
            return this.sAssignment(input, ref i);
        }

        /// <summary>
        /// Groups left to right: a = b = c builds ((a = b) = c).
        /// </summary>
        public Token sAssignment(List<Token> input, ref int i)
        {
            var ret = this.sEvaluater(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "=")
                {
                    i++;
                    ret = new Node("=", new Token[] { ret, this.sEvaluater(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// A colon is recognized only at the start of an operand, where it wraps the following
        /// or-expression in a ":" node.
        /// </summary>
        public Token sEvaluater(List<Token> input, ref int i)
        {
            if (i < input.Count && input[i].obj.ToString() == ":")
            {
                i++;
                return new Node(":", new Token[] { this.sOr(input, ref i) });
            }
            else
            {
                return this.sOr(input, ref i);
            }
        }

        public Token sOr(List<Token> input, ref int i)
        {
            var ret = this.sAnd(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "||")
                {
                    i++;
                    ret = new Node("||", new Token[] { ret, this.sAnd(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        public Token sAnd(List<Token> input, ref int i)
        {
            var ret = this.sCompare(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "&&")
                {
                    i++;
                    ret = new Node("&&", new Token[] { ret, this.sCompare(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// All four comparisons share one level and group left to right, so a &lt; b == c compares
        /// (a &lt; b) with c.
        /// </summary>
        public Token sCompare(List<Token> input, ref int i)
        {
            var ret = this.sAdditive(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "<")
                {
                    i++;
                    ret = new Node("<", new Token[] { ret, this.sAdditive(input, ref i) });
                }
                else if (input[i].obj.ToString() == ">")
                {
                    i++;
                    ret = new Node(">", new Token[] { ret, this.sAdditive(input, ref i) });
                }
                else if (input[i].obj.ToString() == "==")
                {
                    i++;
                    ret = new Node("==", new Token[] { ret, this.sAdditive(input, ref i) });
                }
                else if (input[i].obj.ToString() == "!=")
                {
                    i++;
                    ret = new Node("!=", new Token[] { ret, this.sAdditive(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Example 1+2*3: 1 comes from sMultiply, then + makes sMultiply parse 2*3 into a "*" node,
        /// giving +(1, *(2,3)).
        /// </summary>
        public Token sAdditive(List<Token> input, ref int i)
        {
            var ret = this.sMultiply(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "+")
                {
                    i++;
                    ret = new Node("+", new Token[] { ret, this.sMultiply(input, ref i) });
                }
                else if (input[i].obj.ToString() == "-")
                {
                    i++;
                    ret = new Node("-", new Token[] { ret, this.sMultiply(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        public Token sMultiply(List<Token> input, ref int i)
        {
            var ret = this.sUnary(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "*")
                {
                    i++;
                    ret = new Node("*", new Token[] { ret, this.sUnary(input, ref i) });
                }
                else if (input[i].obj.ToString() == "/")
                {
                    i++;
                    ret = new Node("/", new Token[] { ret, this.sUnary(input, ref i) });
                }
                else if (input[i].obj.ToString() == "%")
                {
                    i++;
                    ret = new Node("%", new Token[] { ret, this.sUnary(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Signs are prefix and repeatable: --x becomes u-(u-(x)). They bind tighter than * but
        /// looser than property access, so -a.b negates a.b.
        /// </summary>
        public Token sUnary(List<Token> input, ref int i)
        {
            if (i < input.Count && input[i].obj.ToString() == "+")
            {
                i++;
                return new Node("u+", new Token[] { this.sUnary(input, ref i) });
            }
            else if (i < input.Count && input[i].obj.ToString() == "-")
            {
                i++;
                return new Node("u-", new Token[] { this.sUnary(input, ref i) });
            }
            return this.sProperty(input, ref i);
        }

        /// <summary>
        /// a.b.c becomes .(.(a,b),c); both sides come from sIndex, so a[0].b parses.
        /// </summary>
        public Token sProperty(List<Token> input, ref int i)
        {
            var ret = this.sIndex(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == ".")
                {
                    i++;
                    ret = new Node(".", new Token[] { ret, this.sIndex(input, ref i) });
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// The index is a full expression from sRoot; the second i++ steps over the closing "]".
        /// </summary>
        public Token sIndex(List<Token> input, ref int i)
        {
            var ret = this.sPrimary(input, ref i);
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == "[")
                {
                    i++;
                    ret = new Node("[]", new Token[] { ret, this.sRoot(input, ref i) });
                    i++;
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Any word that Node.IsAcceptableMethod rejects becomes a plain Literal. An accepted word
        /// is "(" for grouping, a quote for string text, or a method name followed by its
        /// parenthesized arguments. Expects i to be inside the list.
        /// </summary>
        public Token sPrimary(List<Token> input, ref int i)
        {

            Token ret = null;

            //特殊なメソッドでないなら戻る
            if (!Node.IsAcceptableMethod(input[i].obj.ToString()))
            {
                ret = this.sLiteral(input[i]);
                i++;
                return ret;
            }

            string method = input[i].obj.ToString();

            //括弧
            if ("(" == method)
            {
                // Skips "(", parses the inner expression, then skips ")".
                i++;
                ret = this.sRoot(input, ref i);
                i++;
            }
            //クオテーション
            else if ("\"" == method)
            {
                // Token layout is quote, text, quote; the text becomes a StringLiteral inside a
                // "\"\"" node and i ends past the closing quote.
                i++;
                ret = new Node("\"\"", new Token[] { new StringLiteral(input[i].obj) });
                i++;
                i++;
            }
            //そのほかのメソッド
            else if (Node.IsAcceptableMethod(method))
            {
                // Skips the method name and its "("; the i++ after sParameter steps over ")".
                i++;
                i++;
                ret = this.sParameter(input, ref i, method);
                i++;
            }

            return ret;
        }

        /// <summary>
        /// An immediate ")" gives a node with no arguments and leaves i on ")" for the caller.
        /// Otherwise arguments are full expressions split by commas, e.g. f(a,b+1) gives f with a
        /// and +(b,1).
        /// </summary>
        public Token sParameter(List<Token> input, ref int i, string opr)
        {
            if (i < input.Count && input[i].obj.ToString() == ")")
            {
                return new Node(opr, new Token[0]);
            }
            var ret = new Node(opr, new Token[] { this.sRoot(input, ref i) });
            while (i < input.Count)
            {
                if (input[i].obj.ToString() == ",")
                {
                    i++;
                    ret.args.Add(this.sRoot(input, ref i));
                }
                else
                {
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Wraps the raw word as given; Literal decides how it is read.
        /// </summary>
        public Token sLiteral(Token input)
        {
            return new Literal(input.obj);
        }

    }
}

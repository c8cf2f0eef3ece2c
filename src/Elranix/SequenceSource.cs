namespace Elranix
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A script as lines, each a command and its arguments. A line "name:" is a label. Blank lines
    /// are left out, so line numbers count only the lines that hold a command.
    /// </summary>
    public class SequenceSource
    {
        public class Line
        {
            string command;
            public List<Argument> args = new List<Argument>();

            public Line(List<string> fields)
            {
                this.command = fields[0].Trim();
                for (int i = 1; i < fields.Count; i++)
                {
                    this.args.Add(new Argument(fields[i]));
                }
            }

            public string Command() { return this.command; }

            public int Length() { return this.args.Count; }

            public override string ToString()
            {
                var s = new StringBuilder(this.command);
                foreach (var a in this.args) s.Append(' ').Append(a.arg);
                return s.ToString();
            }
        }

        List<Line> lines = new List<Line>();

        public Line this[int index] { get { return this.lines[index]; } }

        public int Length() { return this.lines.Count; }

        /// <summary>
        /// Text form: fields are split by spaces and tabs, except inside double quotes, which stay in
        /// the field for the expression parser. Expressions are written without spaces ("set x=x+1").
        /// </summary>
        public void Load(string src)
        {
            this.Add(src, false);
        }

        /// <summary>
        /// CSV form: fields are split by commas; a field in double quotes may hold commas and "" for a
        /// quote. Rows with an empty first field are left out.
        /// </summary>
        public void LoadCSV(string src)
        {
            this.Add(src, true);
        }

        public void Append(Line line)
        {
            this.lines.Add(line);
        }

        void Add(string src, bool csv)
        {
            foreach (var raw in src.Replace("\r", string.Empty).Split('\n'))
            {
                var fields = Split(csv ? raw : raw.Trim(), csv);
                if (fields.Count != 0 && fields[0].Trim().Length != 0)
                {
                    this.lines.Add(new Line(fields));
                }
            }
        }

        static List<string> Split(string line, bool csv)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"')
                {
                    if (csv && quoted && i + 1 < line.Length && line[i + 1] == '"') { field.Append(c); i++; }
                    else { quoted = !quoted; if (!csv) field.Append(c); }
                }
                else if (!quoted && (csv ? c == ',' : c == ' ' || c == '\t'))
                {
                    // Runs of spaces make one separator; in CSV each comma ends a field, empty or not.
                    if (csv || field.Length != 0) fields.Add(field.ToString());
                    field.Length = 0;
                }
                else
                {
                    field.Append(c);
                }
                any = true;
            }
            if (any && (csv || field.Length != 0)) fields.Add(field.ToString());
            return fields;
        }

        public override string ToString()
        {
            var s = new StringBuilder();
            foreach (var l in this.lines) s.Append(l).Append('\n');
            return s.ToString();
        }
    }
}

// Stands in for the STEP (ISO 10303-21) text reader inside the native model import engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Tekla.IfcImport
{
    internal sealed class StepRef
    {
        public readonly int Id;
        public StepRef(int id) { Id = id; }
    }

    internal sealed class StepEnum
    {
        public readonly string Name;
        public StepEnum(string name) { Name = name; }
    }

    internal sealed class StepTyped
    {
        public readonly string Type;
        public readonly object Value;
        public StepTyped(string type, object value) { Type = type; Value = value; }
    }

    internal sealed class StepEntity
    {
        public int Id;
        public string Type;
        public List<object> Args;
        public object this[int i] { get { return i < Args.Count ? Args[i] : null; } }
    }

    internal sealed class StepException : Exception
    {
        public StepException(string message) : base(message) { }
    }

    /// <summary>Reads the exchange structure: header sections, then one data entity at a time.</summary>
    internal sealed class StepParser
    {
        private readonly string s;
        private int p;

        public StepParser(string text) { s = text; }

        public int Position { get { return p; } }
        public int Length { get { return s.Length; } }
        public Dictionary<string, List<object>> Header = new Dictionary<string, List<object>>();

        /// <summary>Reads up to the data section; false for an exchange structure that ends at once, holding nothing.</summary>
        public bool ReadHeader()
        {
            if (s.Length > 0 && s[0] == '\uFEFF') p = 1;
            Expect("ISO-10303-21"); Expect(";");
            SkipSpace();
            if (At("END-ISO-10303-21")) return false;
            Expect("HEADER"); Expect(";");
            for (string kw; (kw = Keyword()) != "ENDSEC"; Expect(";"))
                Header[kw] = List();
            Expect(";"); Expect("DATA"); Expect(";");
            return true;
        }

        /// <summary>Next entity of the data section; null at its ENDSEC.</summary>
        public StepEntity Next()
        {
            SkipSpace();
            if (At("ENDSEC")) { Keyword(); Expect(";"); return null; }
            Expect("#");
            var e = new StepEntity { Id = (int)(long)Number() };
            Expect("=");
            SkipSpace();
            if (At("("))
            {
                // A complex instance: its first part stands for the whole.
                Expect("(");
                e.Type = Keyword(); e.Args = List();
                while (!At(")")) { Keyword(); List(); }
                Expect(")");
            }
            else
            {
                e.Type = Keyword(); e.Args = List();
            }
            Expect(";");
            return e;
        }

        /// <summary>Skips to just after the next ';' so that reading can go on after a bad entity.</summary>
        public bool Resync()
        {
            int i = s.IndexOf(';', p);
            p = i < 0 ? s.Length : i + 1;
            return i >= 0;
        }

        public int Line { get { int n = 1; for (int i = 0; i < p && i < s.Length; i++) if (s[i] == '\n') n++; return n; } }

        private bool At(string t) { return string.CompareOrdinal(s, p, t, 0, t.Length) == 0; }

        private void Expect(string t)
        {
            SkipSpace();
            if (!At(t)) Fail("'" + t + "' expected");
            p += t.Length;
        }

        private void Fail(string message)
        {
            throw new StepException(p >= s.Length ? "unexpected end of file" : message);
        }

        private void SkipSpace()
        {
            while (p < s.Length)
            {
                if (char.IsWhiteSpace(s[p])) p++;
                else if (At("/*")) { int e = s.IndexOf("*/", p + 2, StringComparison.Ordinal); p = e < 0 ? s.Length : e + 2; }
                else break;
            }
        }

        private string Keyword()
        {
            SkipSpace();
            int b = p;
            while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_' || s[p] == '-')) p++;
            if (b == p) Fail("keyword expected");
            return s.Substring(b, p - b).ToUpperInvariant();
        }

        private List<object> List()
        {
            Expect("(");
            var list = new List<object>();
            SkipSpace();
            if (At(")")) { p++; return list; }
            while (true)
            {
                list.Add(Value());
                SkipSpace();
                if (At(")")) { p++; return list; }
                Expect(",");
            }
        }

        private object Value()
        {
            SkipSpace();
            if (p >= s.Length) Fail("");
            char c = s[p];
            switch (c)
            {
                case '$': case '*': p++; return null;
                case '#': p++; return new StepRef((int)(long)Number());
                case '\'': return String();
                case '(': return List();
                case '"': { int e = s.IndexOf('"', p + 1); if (e < 0) Fail(""); var v = s.Substring(p + 1, e - p - 1); p = e + 1; return v; }
                case '.':
                    {
                        int e = s.IndexOf('.', p + 1);
                        if (e < 0) Fail("");
                        var name = s.Substring(p + 1, e - p - 1).ToUpperInvariant();
                        p = e + 1;
                        if (name == "T") return true;
                        if (name == "F") return false;
                        return new StepEnum(name);
                    }
            }
            if (char.IsDigit(c) || c == '-' || c == '+') return Number();
            if (char.IsLetter(c))
            {
                var type = Keyword();
                Expect("(");
                var v = Value();
                Expect(")");
                return new StepTyped(type, v);
            }
            Fail("unexpected '" + c + "'");
            return null;
        }

        private object Number()
        {
            SkipSpace();
            int b = p;
            while (p < s.Length && (char.IsDigit(s[p]) || "+-.Ee".IndexOf(s[p]) >= 0)) p++;
            var t = s.Substring(b, p - b);
            long l; double d;
            if (t.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 && long.TryParse(t, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            Fail("number expected");
            return null;
        }

        /// <summary>A quoted string with '' and the \X\, \X2\, \X4\, \S\ and \P.\ encodings undone.</summary>
        private string String()
        {
            var sb = new StringBuilder();
            p++;
            while (true)
            {
                if (p >= s.Length) Fail("");
                char c = s[p++];
                if (c == '\'')
                {
                    if (p < s.Length && s[p] == '\'') { sb.Append('\''); p++; continue; }
                    return sb.ToString();
                }
                if (c != '\\') { sb.Append(c); continue; }
                if (At("\\")) { sb.Append('\\'); p++; }
                else if (At("X\\")) { sb.Append((char)Hex(p + 2, 2)); p += 4; }
                else if (At("X2\\") || At("X4\\"))
                {
                    int w = s[p + 1] == '2' ? 4 : 8;
                    p += 3;
                    for (; !At("\\X0\\"); p += w)
                    {
                        if (p + w > s.Length) Fail("");
                        sb.Append(char.ConvertFromUtf32(Hex(p, w)));
                    }
                    p += 4;
                }
                else if (At("S\\")) { sb.Append((char)(s[p + 2] + 128)); p += 3; }
                else if (p + 2 < s.Length && s[p] == 'P' && s[p + 2] == '\\') p += 3;
                else sb.Append(c);
            }
        }

        private int Hex(int at, int n)
        {
            int v = 0;
            if (at + n > s.Length || !int.TryParse(s.Substring(at, n), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) Fail("bad string encoding");
            return v;
        }
    }
}

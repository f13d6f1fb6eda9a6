/*
 * Compares dotted version strings such as "1.2.3" part by part as numbers. The text is split once,
 * when the object is built, and each part is parsed only when GetSub reads it. Equality, hashing
 * and the four comparison operators all read parts through GetSub, so a missing part counts as 0
 * and "1.2" matches "1.2.0".
 */
using System;

namespace Assembly_CSharp
{
    public class VersionNumber
    {
        /// <summary>
        /// Holds the raw text parts unparsed, so a bad part is only noticed when GetSub reads it.
        /// </summary>
        private readonly string[] subs;
        private readonly char separator;

        public VersionNumber(string number, char separator = '.') { subs = number.Split(separator); this.separator = separator; }
        /// <summary>
        /// Needs a non-negative index. An index past the end reads as 0, and a part that is not an
        /// integer is logged and also reads as 0.
        /// </summary>
        public int GetSub(int index)
        {
            if (index >= subs.Length) return 0;
            try
            {
                return int.Parse(subs[index]);
            }
            catch 
            {
                Program.Log($"Could not parse {subs[index]} !", "VersionNumberHandler");
                return 0;
            }
        }

        public override bool Equals(object other)
        {
            if (other == null) return false;
            if (!(other is VersionNumber)) return false;
            // This is a reference check: the same instance is equal without walking its parts.
            if (this == other) return true;

            var other_ = other as VersionNumber;
            // The parts of the longer side are walked, so extra parts on either side are read.
            for(int i=0;i<Math.Max(subs.Length, other_.subs.Length);i++)
            {
                if (GetSub(i) != other_.GetSub(i)) return false;
            }

            return true;
        }

        public override string ToString()
        {
            // Parts are joined with their separator, so "1.2.3" prints as "1.2.3".
            return string.Join(separator.ToString(), subs);
        }

        /// <summary>
        /// The hash is taken from the parts without the trailing zero ones, so equal versions such as
        /// "1.2" and "1.2.0" hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Trace for "1.2.0": the trailing 0 drops last to 2, then hash goes 0*31+1=1, then
            // 1*31+2=33, the same as for "1.2".
            int last = subs.Length;
            while (last > 0 && GetSub(last - 1) == 0) last--;
            int hash = 0;
            for (int i = 0; i < last; i++) hash = hash * 31 + GetSub(i);
            return hash;
        }

        /// <summary>
        /// Parts are compared as numbers from the left, and the first differing part decides, so
        /// "1.9" &lt; "1.10" holds because 9 &lt; 10. A null on either side gives false.
        /// </summary>
        public static bool operator <(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return false;

            for(int i=0;i<Math.Max(a.subs.Length, b.subs.Length);i++)
            {
                if(i == Math.Max(a.subs.Length, b.subs.Length) - 1)
                {
                    if (a.GetSub(i) < b.GetSub(i)) return true;
                }
                else
                {
                    if (a.GetSub(i) < b.GetSub(i)) return true;
                    if (a.GetSub(i) > b.GetSub(i)) return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors the &lt; operator with the comparisons reversed, so "1.10" &gt; "1.9" holds and
        /// a null on either side gives false.
        /// </summary>
        public static bool operator >(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return false;

            for (int i = 0; i < Math.Max(a.subs.Length, b.subs.Length); i++)
            {
                if (i == Math.Max(a.subs.Length, b.subs.Length) - 1)
                {
                    if (a.GetSub(i) > b.GetSub(i)) return true;
                }
                else
                {
                    if (a.GetSub(i) > b.GetSub(i)) return true;
                    if (a.GetSub(i) < b.GetSub(i)) return false;
                }
            }

            return false;
        }


        /// <summary>
        /// Uses the same walk, but when every part is equal the result is true, so "1.2" &lt;=
        /// "1.2.0" holds. The null check runs first, so even null &lt;= null gives false.
        /// </summary>
        public static bool operator <=(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return true;

            for (int i = 0; i < Math.Max(a.subs.Length, b.subs.Length); i++)
            {
                if (a.GetSub(i) < b.GetSub(i)) return true;
                if (a.GetSub(i) > b.GetSub(i)) return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors &lt;=. Equal parts give true and a null on either side gives false.
        /// </summary>
        public static bool operator >=(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return true;

            for (int i = 0; i < Math.Max(a.subs.Length, b.subs.Length); i++)
            {
                if (a.GetSub(i) > b.GetSub(i)) return true;
                if (a.GetSub(i) < b.GetSub(i)) return false;
            }

            return true;
        }
    }
}

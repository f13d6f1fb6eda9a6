using System;

namespace Assembly_CSharp
{
    public class VersionNumber
    {
        private readonly string[] subs;

        public VersionNumber(string number, char separator = '.') { subs = number.Split(separator); }
        public int GetSub(int index)
        {
            // Parts past the end read as zero, so "1.2" and "1.2.0" give the same parts.
            if (index >= subs.Length) return 0;
            try
            {
                // int.Parse uses the current culture and rejects empty parts, so "1..2" logs and
                // reads the middle part as 0.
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
            // == is not overloaded for this class, so this checks for the same instance.
            if (this == other) return true;

            var other_ = other as VersionNumber;
            // Only this side's parts are walked. Extra parts on the other side are never read.
            for(int i=0;i<subs.Length;i++)
            {
                if (GetSub(i) != other_.GetSub(i)) return false;
            }

            return true;
        }

        public override string ToString()
        {
            string final = "";
            // Parts are joined with no separator, so "1.2.3" prints as "123".
            foreach (var s in subs) final += s;
            return final;
        }

        /// <summary>
        /// The hash is per instance, so two equal versions can hash differently in a dictionary or
        /// set.
        /// </summary>
        public override int GetHashCode() { return base.GetHashCode(); }

        public static bool operator <(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            // The same instance is never less than itself. Distinct equal instances go on to the
            // loop.
            if (a == b) return false;

            for(int i=0;i<a.subs.Length;i++)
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

        public static bool operator >(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return false;

            for (int i = 0; i < a.subs.Length; i++)
            {
                if (i == Math.Max(a.subs.Length, b.subs.Length))
                {
                    if (a.GetSub(i) > b.GetSub(i)) return false;
                }
                else
                {
                    if (a.GetSub(i) > b.GetSub(i)) return false;
                }
            }

            return true;
        }


        public static bool operator <=(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return false;

            for (int i = 0; i < a.subs.Length; i++)
            {
                if (a.GetSub(i) > b.GetSub(i)) return false;
            }

            return true;
        }

        public static bool operator >=(VersionNumber a, VersionNumber b)
        {
            if (a == null || b == null) return false;
            if (a == b) return false;

            for (int i = 0; i < a.subs.Length; i++)
            {
                if (a.GetSub(i) < b.GetSub(i)) return false;
            }

            return true;
        }
    }
}

/*
 * Maps names in both directions during binary serialization. External names that use
 * Assembly-CSharp, nested types such as MTDownloadableItem+Downloadable, and
 * InternalStringComparer are mapped to this assembly's top-level types and
 * GenericEqualityComparer<string>, and back again.
 */
using System;
using System.Runtime.Serialization;

internal class MyBinder : SerializationBinder {
    private static readonly string assemblyToUse = typeof (MTEvent).Assembly.FullName;

    public override Type BindToType(string assemblyName, string typeName) {
        // Any assembly name starting with Assembly-CSharp resolves to the assembly that defines
        // MTEvent.
        string assembly = assemblyName.StartsWith("Assembly-CSharp") ? MyBinder.assemblyToUse : assemblyName;
        string fullName = typeName + ", " + assembly;
        // The Answer rule runs before the Question rule. This lets QuizzDescriptor+Question+Answer
        // become Answer instead of Question+Answer.
        fullName = fullName.Replace("Assembly-CSharp", "Loader360").Replace("MTDownloadableItem+Downloadable", "Downloadable").Replace("QuizzDescriptor+Question+Answer", "Answer").Replace("QuizzDescriptor+Question", "Question");
        if (typeName == "System.Collections.Generic.InternalStringComparer")
            fullName = "System.Collections.Generic.GenericEqualityComparer`1[[System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";
        // Type.GetType returns null when the rewritten name cannot be resolved.
        return Type.GetType(fullName);
    }

    public override void BindToName(Type serializedType, out string assemblyName, out string typeName) {
        if (serializedType.FullName == "System.Collections.Generic.GenericEqualityComparer`1[[System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]") {
            assemblyName = serializedType.Assembly.ToString();
            typeName = "System.Collections.Generic.InternalStringComparer";
        } else {
            // The Question rule runs before the Answer rule, so Answer becomes
            // QuizzDescriptor+Question+Answer without being prefixed twice.
            assemblyName = serializedType.Assembly.ToString().Replace("Loader360", "Assembly-CSharp").Replace("Downloadable", "MTDownloadableItem+Downloadable").Replace("Question", "QuizzDescriptor+Question").Replace("Answer", "QuizzDescriptor+Question+Answer");
            typeName = serializedType.FullName.Replace("Loader360", "Assembly-CSharp").Replace("Downloadable", "MTDownloadableItem+Downloadable").Replace("Question", "QuizzDescriptor+Question").Replace("Answer", "QuizzDescriptor+Question+Answer");
        }
    }
}

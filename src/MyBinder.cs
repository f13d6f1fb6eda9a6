using System;
using System.Runtime.Serialization;

internal class MyBinder : SerializationBinder {
    private static readonly string assemblyToUse = typeof (MTEvent).Assembly.FullName;

    public override Type BindToType(string assemblyName, string typeName) {
        // Types saved by the headset app's "Assembly-CSharp" assembly are resolved against this
        // assembly instead.
        bool flag = assemblyName.StartsWith("Assembly-CSharp");
        string str1 = flag ? MyBinder.assemblyToUse : assemblyName;
        string str2 = typeName + ", " + str1;
        // Answer is rewritten before Question because the nested name contains
        // "QuizzDescriptor+Question"; swapping them would leave "Question+Answer" wrongly mapped.
        str2 = str2.Replace("Assembly-CSharp", "Loader360").Replace("MTDownloadableItem+Downloadable", "Downloadable").Replace("QuizzDescriptor+Question+Answer", "Answer").Replace("QuizzDescriptor+Question", "Question");
        // The other runtime writes string dictionaries with this comparer name, which this runtime
        // reads as the generic string comparer.
        if (typeName == "System.Collections.Generic.InternalStringComparer")
            str2 = "System.Collections.Generic.GenericEqualityComparer`1[[System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";
        // Returns null when the rewritten name matches no loadable type.
        return Type.GetType(str2);
    }

    /// <summary>
    /// Reverses BindToType so that saved files keep the type and assembly names the headset app
    /// expects.
    /// </summary>
    public override void BindToName(Type serializedType, out string assemblyName, out string typeName) {
        if (serializedType.FullName.ToString() == "System.Collections.Generic.GenericEqualityComparer`1[[System.String, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]") {
            assemblyName = serializedType.Assembly.ToString();
            typeName = "System.Collections.Generic.InternalStringComparer";
        } else {
            assemblyName = serializedType.Assembly.ToString().Replace("Loader360", "Assembly-CSharp").Replace("Downloadable", "MTDownloadableItem+Downloadable").Replace("Question", "QuizzDescriptor+Question").Replace("Answer", "QuizzDescriptor+Question+Answer");
            typeName = serializedType.FullName.Replace("Loader360", "Assembly-CSharp").Replace("Downloadable", "MTDownloadableItem+Downloadable").Replace("Question", "QuizzDescriptor+Question").Replace("Answer", "QuizzDescriptor+Question+Answer");
        }
    }
}

using System.Text.Json.Serialization;

namespace Road.Data;

/// <summary>
/// A blackboard field waiting to be reset to its type's default value.
/// </summary>
public readonly struct PendingBlackboardValueInfo
{
    public readonly string BlackboardName;
    public readonly Guid? BlackboardGuid;
    public readonly string FieldName;

    /// <summary>
    /// Assembly-qualified name of the field's type, kept as text so saves can store it.
    /// </summary>
    public readonly string TypeName;

    [JsonIgnore]
    public Type Type => Type.GetType(TypeName, throwOnError: true)!;

    public PendingBlackboardValueInfo(string blackboardName, Guid? blackboardGuid, string fieldName, Type type)
        : this(blackboardName, blackboardGuid, fieldName, type.AssemblyQualifiedName!) { }

    [JsonConstructor]
    public PendingBlackboardValueInfo(string blackboardName, Guid? blackboardGuid, string fieldName, string typeName)
    {
        BlackboardName = blackboardName;
        BlackboardGuid = blackboardGuid;
        FieldName = fieldName;
        TypeName = typeName;
    }
}

/*
 * Marks a field with an FmodIdKind; each field may carry at most one.
 */
namespace Road.Attributes;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class FmodIdAttribute : Attribute
{
    public readonly FmodIdKind Kind;

    public FmodIdAttribute(FmodIdKind kind)
    {
        Kind = kind;
    }
}

/*
 * Three relationship states; Single is zero, so it is the default value.
 */
namespace Road.Assets;

public enum RelationshipStatus {
    Single,
    Divorced,
    Nope,
}

/*
 * Three outfit states; City is zero, so it is the default value.
 */
namespace Road.Assets;

public enum PlayerClothesStatus {
    City,
    Pajamas,
    Hoodie,
}

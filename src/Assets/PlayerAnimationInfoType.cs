/*
 * Two sources for player animation info; AgentSprite is zero, the default.
 */
namespace Road.Assets;
public enum PlayerAnimationInfoType {
    AgentSprite,
    Override,
}

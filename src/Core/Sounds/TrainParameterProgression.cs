/*
 * Train sequence steps numbered in order from None, zero, to WeirdMontage, ten.
 */
namespace Road.Core.Sounds;

public enum TrainParameterProgression
{
    None,
    FirstLightsOut,
    ThirdLightsOut,
    HereTheyComeDialogue,
    WalkAgain,
    EnterNextTrainCar,
    EnterTunnel,
    ExitTunnel,
    EnterFinalCar,
    TriggerMonsterEntering,
    WeirdMontage
}

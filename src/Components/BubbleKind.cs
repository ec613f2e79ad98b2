/*
 * Bubble kinds; Off is zero, so it is the default value.
 */
namespace Road.Components;

public enum BubbleKind
{
    Off, Talk, Quest, JobDone, 
}

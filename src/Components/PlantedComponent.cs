/*
 * Plain data rather than a component, holding a start day and a duration, both zero by default.
 */
namespace Road.Components;

    public readonly struct PlantedComponent
    {
        public readonly int PlantedStartDay = 0;
        public readonly int Duration = 0;

        public PlantedComponent()
        {
        }
    }

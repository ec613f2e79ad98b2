/*
 * Immutable pair of description text and a flag for whether its tab is shown. The one-argument
 * constructor leaves ShowTab at true.
 */
namespace Road.StateMachines
{
    public readonly struct TabDescription
    {
        public readonly string Description = string.Empty;
        public readonly bool ShowTab = true;

        public TabDescription(string description, bool showTab) : this(description)
        {
            ShowTab = showTab;
        }

        public TabDescription(string description)
        {
            Description = description;
        }
    }
}

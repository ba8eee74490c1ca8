/*
 * Tally of one reaction type with its label, count and the individual reactions behind it.
 */
namespace GarraTro.RestModels
{
    public class ReactionCount
    {
        public int ReactionType { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public System.Collections.Generic.List<Reaction> Reactions { get; set; }
    }
}

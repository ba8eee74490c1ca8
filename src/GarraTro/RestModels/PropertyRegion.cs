/*
 * Group of properties within a template, keyed by PropertyRegionId, with weight, name,
 * description, and flags for collapsing, deletion and title display.
 */
namespace GarraTro.RestModels
{
    public class PropertyRegion
    {
        [SQLite.PrimaryKey]
        public int PropertyRegionId { get; set; }
        public int TemplateId { get; set; }
        public int Weight { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Collapsed { get; set; }
        public bool Deleted { get; set; }
        public bool ShowTitle { get; set; }
    }
}

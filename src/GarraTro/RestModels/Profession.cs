/*
 * Selectable profession with a display order and a TemplateIds string.
 */
namespace GarraTro.RestModels
{
    public class Profession
    {
        [SQLite.PrimaryKey]
        public int ProfessionId { get; set; }
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public string TemplateIds { get; set; }
        /// <summary>
        /// Maps "Other" to "ZZZ" so sorting by this key puts it after ordinary names.
        /// </summary>
        public string NameForSorting { get {
            return Name == "Other" ? "ZZZ" : Name;
        } }

        public override string ToString()
        {
            return Name;
        }
    }
}

/*
 * Definition of one field on a template, placed in a PropertyRegion and described by editor,
 * options, help text, weight and visibility flags.
 */
namespace GarraTro.RestModels
{
    public class Property
    {
        [SQLite.PrimaryKey]
        public int PropertyId { get; set; }
        public int TemplateId { get; set; }
        public string Alias { get; set; }
        public string Name { get; set; }
        public int PropertyRegionId { get; set; }
        public string Editor { get; set; }
        public string OptionValue { get; set; }
        /// <summary>
        /// Read by PropertyWithValue.GetValue: "Int", "Decimal", "Boolean" and "Date" pick a typed
        /// value, and anything else returns the string.
        /// </summary>
        public string Primitive { get; set; }
        public int Type { get; set; }
        public string Description { get; set; }
        public string Help { get; set; }
        public string Placeholder { get; set; }
        public int Weight { get; set; }
        public bool Deleted { get; set; }
        public bool Hidden { get; set; }
    }
}

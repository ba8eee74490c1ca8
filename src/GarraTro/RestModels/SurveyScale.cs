/*
 * One numbered answer option within a scale set, with a flag marking the don't-know choice.
 */
namespace GarraTro.RestModels
{
    public class SurveyScale
    {
        [SQLite.PrimaryKey]
        public int SurveyScaleId { get; set; }
        public int SurveyScaleSetId { get; set; }
        public int ScaleNumber { get; set; }
        public string Body { get; set; }
        public bool IsDontKnow { get; set; }
    }
}

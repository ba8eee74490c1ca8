/*
 * One numbered survey question; SurveyScaleSetId links it to SurveyScale rows sharing that id, and
 * flags say whether a scale and comments apply.
 */
namespace GarraTro.RestModels
{
    public class SurveyQuestion
    {
        [SQLite.PrimaryKey]
        public int SurveyQuestionId { get; set; }
        public int SurveyScaleSetId { get; set; }
        public int QuestionNumber { get; set; }
        public string Body { get; set; }
        public bool HasScale { get; set; }
        public bool HasComments { get; set; }
    }
}

/*
 * Survey lookup reply: flags for existence and password, plus the survey's id, title, questions
 * and answer scales.
 */
using System.Collections.Generic;

namespace GarraTro.RestModels.Responses
{
    public class SurveyStructureResponse
    {
        public bool SurveyExists { get; set; }
        public bool PasswordCorrect { get; set; }
        public int SurveyId { get; set; }
        public string Title { get; set; }

        public List<SurveyQuestion> Questions { get; set; }
        public List<SurveyScale> Scales { get; set; }
    }
}

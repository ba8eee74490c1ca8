/*
 * Groups one survey response with its list of answers for transfer.
 */
using System.Collections.Generic;
using GarraTro.RestModels;

namespace GarraTro.RestModels.Responses
{
    public class SurveyResponseAndAnswers
    {
        public SurveyResponse SurveyResponse { get; set; }
        public List<SurveyAnswer> Answers { get; set; }
    }
}

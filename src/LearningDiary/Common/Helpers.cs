using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.OS;
using GarraTro.RestModels;
using RestSharp;

namespace LearningDiary.Common
{
    /// <summary>
    /// Helper methods for dates, local IDs, text formatting and setting up the local database
    /// </summary>
    public class Helpers
    {
        /// <summary>
        /// Returns readable text for appraisal start and end dates
        /// </summary>
        /// <returns></returns>
        public static string AppraisalDateText(DateTime? startDate, DateTime? endDate)
        {
            if (startDate.HasValue && endDate.HasValue)
            {
                // Format "d MMM yyyy" gives e.g. "3 Apr 2015 to 2 Apr 2016".
                return string.Format("{0:d MMM yyyy} to {1:d MMM yyyy}", startDate, endDate);
            }

            // An end date without a start date counts as "Dates not set".
            if (startDate.HasValue && !endDate.HasValue)
            {
                return string.Format("{0:d MMM yyyy} onwards", startDate);
            }

            return "Dates not set";
        }

        /// <summary>
        /// Returns the next available local ID for the type <typeparamref name="T"/> (attachment, tag or resource), by querying the 
        /// database for the minimum entity ID *for that type only* and returning one less than this.
        /// </summary>
        /// <returns></returns>
        public static int NextLocalId<T>()
        {
            var entityName = EntityName<T>();

            // IFNULL turns an empty table into 0, so the first local ID is -1.
            var minId = App.Database.ExecuteScalar<int>("SELECT IFNULL(MIN (" + entityName + "Id),0) FROM " + entityName);

            //this probably won't happen, but just in case we have no local ID's whatsoever yet..
            if (minId > 0)
                minId = 0;

            return minId - 1;
        }

        public static string EntityName<T>()
        {
            string entityName;

            if (typeof (T) == typeof (Resource))
            {
                entityName = "Resource";
            }
            else if (typeof (T) == typeof (Tag))
            {
                entityName = "Tag";
            }
            else if (typeof (T) == typeof (Attachment))
            {
                entityName = "Attachment";
            }
            else
            {
                // Only these three types have a table with a matching "<Name>Id" column for the
                // SQL built by the callers.
                throw new InvalidOperationException("Can't get next local ID for type " + typeof (T));
            }

            return entityName;
        }

        /// <summary>
        /// Returns number of local only objects. These are ones which don't exist on the server, so haven't yet been assigned a 'real'
        /// object ID on the server, so have ID's beginning with '-'.
        /// </summary>
        /// <returns></returns>
        public static int CountLocalOnlyObjects<T>()
        {
            var entityName = EntityName<T>();

            // Negative IDs are local only, so this counts records not yet on the server.
            return App.Database.ExecuteScalar<int>("SELECT COUNT (*) FROM " + entityName + " WHERE " + entityName +
                                                   "Id < 0");
        }

        /// <summary>
        /// Returns ordered list of templates, based on the current profession
        /// </summary>
        public static List<Template> TemplatesForCurrentProfession()
        {
            //we're going for maximum readability, not efficiency, yah.

            var settings = new Settings().Load();

            if (settings.ProfessionId != 0)
            {
                var prof = App.Database.Get<Profession>(settings.ProfessionId);
                // TemplateIds is a comma-separated ID list; empty entries are skipped, so an empty
                // list gives no templates, while a non-numeric entry makes Convert.ToInt32 throw.
                int[] templateIds = prof.TemplateIds.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(i => Convert.ToInt32(i)).ToArray();

                // Templates follow the order listed on the profession, e.g. "7,2,9" puts 7 first,
                // not the template Weight.
                return
                    DatabaseRetrieval.AllTemplates().Where(t => templateIds.Contains(t.TemplateId) && t.Deleted == false)
                                     .OrderBy(t => Array.IndexOf(templateIds, t.TemplateId))
                                     .ToList();
            }
            // When no profession is chosen (ID 0) the list is empty.
            return new List<Template>();
        }

        public static void ShowActivityIndicator(bool show)
        {

        }

        /// <summary>
        /// This method reads 'option' elements from the specified string which is assumed to be xml,
        /// and returns their values and labels.
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static System.Collections.Specialized.NameValueCollection ReadOptions(string xmlString)
        {
            var options = new System.Collections.Specialized.NameValueCollection();

            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xmlString)))
            {
                while (reader.ReadToFollowing("option"))
                {
                    // A missing attribute leaves the reader where it was, so the key or label may
                    // come from the wrong place.
                    reader.MoveToAttribute("value");
                    var key = reader.Value;
                    reader.MoveToAttribute("label");
                    var value = reader.Value;
                    // NameValueCollection appends repeated keys instead of overwriting them.
                    options.Add(key, value);
                } 
            }

            return options;
        }

        /// <summary>
        /// Converts a credit value to '3 hours 23 min' type values
        /// </summary>
        /// <param name="credits"></param>
        /// <returns></returns>
        public static string CreditsToHours(decimal credits)
        {
            string val = string.Empty;

            // Credits are hours; below 1 the hours part is left out, so 0.5 gives "30 mins", 0
            // gives "0 hours".
            if (credits >= 1 || credits == 0)
            {
                val = Pluralise((int)Math.Floor(credits), "hour") + " ";
            }
            else
            {
                val = string.Empty;
            }

            // The fraction of an hour becomes whole minutes, e.g. 3.39 credits gives round(0.39 *
            // 60) = 23, so "3 hours 23 mins".
            var decimalMinutes = (int)Math.Round(((credits - Math.Floor(credits)) * 60));

            if (decimalMinutes != 0)
            {
                val += Pluralise(decimalMinutes, "min");
            }

            return val;
        }

        /// <summary>
        /// Returns the plural of the singular by simply adding an 's'
        /// </summary>
        /// <param name="number"></param>
        /// <param name="singular"></param>
        /// <returns></returns>
        public static string Pluralise(int number, string singular)
        {
            return Pluralise(number, singular, singular + "s");
        }

        /// <summary>
        /// Writes a human readable string describing the specified number and specified one and
        /// more strings, i.e. 1 day, 2 days, 100 tests
        /// </summary>
        /// <param name="number"></param>
        /// <param name="singular"></param>
        /// <param name="plural"></param>
        /// <returns></returns>
        public static string Pluralise(int number, string singular, string plural)
        {
            string singOrPlural = number == 1 ? singular : plural;

            // "n0" adds digit grouping with no decimals, e.g. 1500 gives "1,500 days" in an
            // English culture.
            return string.Format("{0:n0} {1}", number, singOrPlural);
        }



        public static void CreateDatabaseTables()
        {
            // Every table is created at startup; CreateTable leaves existing tables and adds
            // missing columns.
            App.Database.CreateTable<Settings>();

            App.Database.CreateTable<DevNote>();

            //REST models

            App.Database.CreateTable<Attachment>();
            
            App.Database.CreateTable<Tag>();

            App.Database.CreateTable<Appraisal>();

            App.Database.CreateTable<Resource>();
            App.Database.CreateTable<PropertyValue>();

            App.Database.CreateTable<Template>();
            App.Database.CreateTable<Property>();
            App.Database.CreateTable<PropertyRegion>();
            App.Database.CreateTable<Profession>();
        }

        /// <summary>
        /// Test network connectivity - use sparingly as it is time consuming
        /// </summary>
        /// <returns></returns>
        public static bool IsNetworkAvailable()
        {
            try
            {
                // Reachability is judged by a real request with a 5-second timeout, so this can
                // block the calling thread that long.
                var client = new RestClient(System.Environment.GetEnvironmentVariable("NETWORK_CHECK_URL") ?? "http://www.google.com/") {Timeout = 5000};
                var request = new RestRequest("", Method.GET);

                var response = client.Execute(request);
                // A response other than 200 OK, such as a captive portal redirect, counts as no
                // network.
                if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shortens a text string to specified number of characters, and adds "..."
        /// </summary>
        /// <param name="Text">The text string to shorten</param>
        /// <param name="MaxLength">The maximum number of letters to display (including the "..." which is added at the end)</param>
        /// <returns></returns>
        public static string Shorten(string Text, int MaxLength)
        {
            return Shorten(Text, MaxLength, true);
        }

        /// <summary>
        /// Shortens a text string to specified number of characters, and adds "..."
        /// </summary>
        /// <param name="Text">The text string to shorten</param>
        /// <param name="MaxLength">The maximum number of letters to display (including the "..." which is added at the end)</param>
        /// <returns></returns>
        public static string Shorten(string Text, int MaxLength, bool EndWithWholeWord)
        {
            return Shorten(Text, MaxLength, 0, EndWithWholeWord);
        }

        /// <summary>
        /// Generic 'shorten', which lets you specify what to do if there is a white space before
        /// the MaxLengthBeforeSpace character. In other words, if MaxLengthBeforeSpace is 5 and there's a space
        /// before character 5 (at character 4, say) then the character returned is 4, so that there's not an odd cut,
        /// if MaxLengthBeforeSpace is zero, this parameter has no effect. If MaxLengthBeforeSpace is -1, then the
        /// string will always be shortened to a whole word if possible, and the MaxTotalLength only applies if the text
        /// has no spaces.
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="MaxTotalLength"></param>
        /// <param name="MaxLengthBeforeSpace"></param>
        /// <param name="EndWithWholeWord"></param>
        /// <returns></returns>
        public static string Shorten(string Text, int MaxTotalLength, int MaxLengthBeforeSpace, bool EndWithWholeWord)
        {
            // Trim runs first, so a null Text throws here before the IsNullOrEmpty check.
            Text = Text.Trim();

            if ((string.IsNullOrEmpty(Text) == false && Text.Length > MaxTotalLength) || (MaxLengthBeforeSpace > 0 && Text.Length > MaxLengthBeforeSpace))
            {
                // Three characters are kept back for the "..." suffix.
                var newLength = MaxTotalLength - 3;

                var spacePosition = Text.IndexOfAny(new char[] {' ', '\r', '\n'});

                if (EndWithWholeWord && newLength < Text.Length)
                {
                    // Cuts back to the last space within the limit; with no space there the cut
                    // stays at the limit.
                    var lastSpace = Text.Substring(0, newLength).LastIndexOf(" ");
                    if (lastSpace > 0) newLength = lastSpace;
                }

                if (MaxLengthBeforeSpace > 0)
                {
                    //don't shorten to MaxTotalLength, instead use MaxLengthBeforeSpace, i.e. we've had a
                    //white space before the end=of the string
                    if (spacePosition == -1 || spacePosition > MaxLengthBeforeSpace)
                    {
                        // When the first whitespace is missing or later than MaxLengthBeforeSpace,
                        // that length wins over MaxTotalLength.
                        newLength = MaxLengthBeforeSpace;
                    }
                }


                // A bad cut point falls back to the whole text, which then still gets "..." added.
                if (newLength <= 0 || newLength > Text.Length)
                {
                    newLength = Text.Length;
                }

                return Text.Substring(0, newLength).Trim() + "...";
            }

            return Text;
        }

        public static int OccurrencesInString(string haystack, string needle)
        {
            haystack = haystack ?? string.Empty;
            if (!string.IsNullOrEmpty(needle))
            {
                // Removed characters divided by needle length gives the count, e.g. "aXaxa" less
                // "x" is 2 shorter, so 2 matches ignoring case.
                return (haystack.Length - Regex.Replace(haystack, Regex.Escape(needle), string.Empty, RegexOptions.IgnoreCase).Length)/
                       needle.Length;
            }
            else
            {
                return 0;
            }
        }

        public static string TimeAgo(DateTime date)
        {
            var ts = DateTime.Now.Subtract(date);

            // Months are taken as 30 days from 60 days up, so 59 days still shows "8 weeks".
            if (ts.Days >= 365)
            {
                return Pluralise((int) Math.Round((decimal) ts.Days/365), "year");
            }

            if (ts.Days >= 60)
            {
                return Pluralise((int) Math.Round((decimal) ts.Days/30), "month");
            }

            if (ts.Days >= 7)
            {
                return Pluralise((int) Math.Round((decimal) ts.Days/7), "week");
            }

            if (ts.Days >= 1)
            {
                return Pluralise(ts.Days, "day");
            }

            if (ts.Hours >= 1)
            {
                return Pluralise(ts.Hours, "hour");
            }

            if (ts.Minutes >= 1)
            {
                return Pluralise(ts.Minutes, "minute");
            }

            // This also covers future dates, whose negative spans reach this branch.
            if (ts.Seconds < 10)
            {
                return "Less than 10 seconds";
            }


            return Pluralise(ts.Seconds, "second");
        }


    }
}

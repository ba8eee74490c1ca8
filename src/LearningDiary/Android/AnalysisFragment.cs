/*
 * Builds a read-only summary of the diary from the local SQLite database. It loads all resources
 * and all credit values once, then counts the non-deleted entries and sums their credits. Both are
 * grouped by template and by tag or role. Each group becomes an inflated data row in one of two
 * containers, sorted by credits from high to low, with a final row for entries that have no tags.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using System.Collections.Generic;
using System.Linq;

using LearningDiary.Common;
using SQLite;
using GarraTro.RestModels;

namespace LearningDiary.Android
{
	public class AnalysisFragment : Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			SetHasOptionsMenu(false);
			base.OnCreate(savedInstanceState);
		}

		/// <summary>
		/// One row of the credits query: the template and comma-separated tag list of a non-deleted
		/// resource, plus the value of its Credits property.
		/// </summary>
		public class CreditData
		{
			public int TemplateId { get; set; }
			public string TagIds { get; set; }
			public decimal Credits { get; set; }
			/// <summary>
			/// "3,7" becomes [3, 7], and a null or empty string gives an empty array, which marks
			/// an untagged entry.
			/// </summary>
			public int[] TagIdsArray => string.IsNullOrEmpty(TagIds) ? new int[] { } : TagIds.Split(',').Select(a => Convert.ToInt32(a)).ToArray();
		}

		/// <summary>
		/// One summary row: display name, number of entries and their summed credits.
		/// </summary>
		public class AnalysisItem
		{
			public string Name;
			public int Count;
			public decimal Credits;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.AnalysisFragment, container, false);
			var toplevel = App.Database.Table<GarraTro.RestModels.Resource>();
			// The join keeps only values whose property alias is 'Credits', one row per value, and
			// only for non-deleted resources; ValueInt fills the decimal Credits column.
			var credits = App.Database.Query<CreditData>("SELECT r.TemplateId, r.TagIds, v.ValueInt AS Credits FROM PropertyValue v JOIN Property p ON p.PropertyId=v.PropertyId JOIN Resource r ON v.ResourceId=r.ResourceId WHERE r.Deleted=0 AND p.Alias='Credits'");
			var drs = toplevel.Where(r => r.Deleted == false).ToList();

			var totalCredits = view.FindViewById<TextView>(Resource.Id.text_totalcredits);
			var totalEntries = view.FindViewById<TextView>(Resource.Id.text_totalentries);
			// "n0" shows a whole number with group separators, and "n1" shows one decimal place.
			totalEntries.Text = drs.Count().ToString("n0");
			totalCredits.Text = credits.Sum(c => c.Credits).ToString("n1");
			var datacontainerTemplates = view.FindViewById<LinearLayout>(Resource.Id.analysisdata_templates);
			var datacontainerTags = view.FindViewById<LinearLayout>(Resource.Id.analysisdata_tags);
			var templatesHeading = view.FindViewById<TextView>(Resource.Id.text_templatesheading);
			var tagsHeading = view.FindViewById<TextView>(Resource.Id.text_tagsheading);
			// With no live entries, both sections and their headings are hidden instead of showing
			// empty lists.
			if (!drs.Any())
			{
				templatesHeading.Visibility = ViewStates.Gone;
				datacontainerTemplates.Visibility = ViewStates.Gone;
				tagsHeading.Visibility = ViewStates.Gone;
				datacontainerTags.Visibility = ViewStates.Gone;
			}
			else
			{
				var templateItems = new List<AnalysisItem>();
				var tagItems = new List<AnalysisItem>();
				foreach(var template in DatabaseRetrieval.AllTemplates())
				{
					var item = new AnalysisItem();
					item.Name = template.Name;
					item.Count = drs.Where(d => d.TemplateId == template.TemplateId).Count();
					// Templates with no entries are left out, whereas tags below are listed even
					// at zero.
					if(item.Count > 0)
					{
						item.Credits = credits.Where(d => d.TemplateId == template.TemplateId).Sum(d => d.Credits);
						templateItems.Add(item);
					}
				}
				templateItems = templateItems.OrderByDescending(a => a.Credits).ToList();
				foreach (var tag in DatabaseRetrieval.AllRolesAndTags())
				{
					var item = new AnalysisItem();
					item.Name = tag.Title;
					// An entry with several tags counts toward each of them, so the tag totals can
					// add up to more than the overall totals.
					item.Count = drs.Where(d => d.TagIdsArray.Contains(tag.TagId)).Count();
					item.Credits = credits.Where(d => d.TagIdsArray.Contains(tag.TagId)).Sum(d => d.Credits);
					tagItems.Add(item);
				}
				tagItems = tagItems.OrderByDescending(a => a.Credits).ToList();
				// The untagged row is appended after sorting, so it stays last whatever its
				// credits.
				var noTag = new AnalysisItem();
				noTag.Name = "No tag or role";
				noTag.Count = drs.Where(d => d.TagIdsArray.Length == 0).Count();
				noTag.Credits = credits.Where(d => d.TagIdsArray.Length == 0).Sum(d => d.Credits);

				tagItems.Add(noTag);
				foreach (var item in templateItems)
				{
					var itemView = inflater.Inflate(Resource.Layout.AnalysisFragmentDataRow, null);
					itemView.FindViewById<TextView>(Resource.Id.text_analysisdatatitle).Text = item.Name;
					// "0.##" drops trailing zeros: 12.50 credits over 3 entries shows as "12.5
					// credits (3)".
					itemView.FindViewById<TextView>(Resource.Id.text_analysisdatavalue).Text = $"{item.Credits:0.##} credits ({item.Count})";
					datacontainerTemplates.AddView(itemView);
				}
				foreach (var item in tagItems)
				{
					var itemView = inflater.Inflate(Resource.Layout.AnalysisFragmentDataRow, null);
					itemView.FindViewById<TextView>(Resource.Id.text_analysisdatatitle).Text = item.Name;
					itemView.FindViewById<TextView>(Resource.Id.text_analysisdatavalue).Text = $"{item.Credits:0.##} credits ({item.Count})";
					datacontainerTags.AddView(itemView);
				}
			}
			return view;
		}
	}
}

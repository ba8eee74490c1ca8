/*
 * Builds display data for Android screens: it flattens tags and roles into one option list with
 * bold role headers and indented child tags, tells whether the device runs Lollipop or later, and
 * scores a resource's title against search words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarraTro.RestModels;


namespace LearningDiary.Android
{
    public static class AndroidHelpers
    {
        /// <summary>
        /// Wraps the single selected id in a one-element array, so both overloads build the same
        /// list.
        /// </summary>
        public static List<GenericOption> TagsToGenericOptions(List<Tag> allTagsAndRoles, int selectedId = 0)
        {
            // added in for backwards compatibility
            return TagsToGenericOptions(allTagsAndRoles, new[] { selectedId });
        }

        public static List<GenericOption> TagsToGenericOptions(List<Tag> allTagsAndRoles, int[] selectedIds)
        {
            bool hasTagsWithoutRoles = allTagsAndRoles.Where(t => t.ParentId == 0 && !t.IsParent).Any();

            var roles = allTagsAndRoles.Where(t => t.IsParent).OrderBy(t => t.Title).ToList();
            if (hasTagsWithoutRoles)
            {
                // Add in a 'No Role' category
                var tag = new Tag();
                // The placeholder keeps its default TagId, so the inner loop gathers tags with
                // ParentId 0 under it, and the TagId != 0 check below gives it no header.
                tag.IsParent = true;
                roles.Insert(0, tag);
            }

            var options = new List<GenericOption>();
            // Example: roles B (id 2) and A (id 1), tag x under 1 and parentless tag y give y, A
            // in bold, "  x", then B in bold. Tags whose ParentId matches no role are left out.
            foreach (Tag role in roles)
            {
                // Put in role hearders, but exclude the 'No Role' category
                if (role.TagId != 0)
                {
                    options.Add(new GenericOption() { Id = role.TagId, Title = role.Title, Selected = selectedIds.Contains(role.TagId), Bold = true });
                }

                // Add in all tags with a role with matching parentId, but don't include the ones we added already
                foreach (Tag tag in allTagsAndRoles.Where(t => t.ParentId == role.TagId && !roles.Where(r => t.TagId == r.TagId).Any()))
                {
                    bool hasParent = tag.ParentId != 0;
                    // Two leading spaces indent tags that sit under a role header.
                    options.Add(new GenericOption() { Id = tag.TagId, Title = (hasParent ? "  " : "") + tag.Title, Selected = selectedIds.Contains(tag.TagId) });
                }
            }

            return options;
        }

        public static bool IsMaterialTheme()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop;
        }

        public static void RankForWords(this GarraTro.RestModels.Resource r, string[] words)
        {
            // Each non-empty word adds 100 for each occurrence that
            // Common.Helpers.OccurrencesInString reports in the title. If it reports 2 for "cat",
            // Rank is 200. The total replaces any earlier Rank.
            int rank = 0;
            foreach (string word in words)
            {
                if (word.Length > 0)
                {
                    rank += 100 * Common.Helpers.OccurrencesInString(r.Title, word);
                }
            }

            r.Rank = rank;
        }

    }
}

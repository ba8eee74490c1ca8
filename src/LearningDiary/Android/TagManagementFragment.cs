/*
 * Shows every role and tag as a row, built by AndroidHelpers.TagsToGenericOptions and drawn with
 * the select dialog's adapter, and rebuilds the rows on each resume. A tapped row opens
 * TagEditScreen with that row's id. The add item asks NewTagDialog whether to make a tag or a
 * role, then opens TagEditScreen with id 0 and that choice.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using LearningDiary.Common;

namespace LearningDiary.Android
{
    /// <summary>
    /// Lists the roles with their tags; a row opens the tag or role, the add item makes a new one.
    /// </summary>
    public class TagManagementFragment : Fragment
    {
        List<GenericOption> options;
        ListView list;

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Needed for the add item to appear.
            SetHasOptionsMenu(true);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.TagManagementFragment, container, false);
            list = view.FindViewById<ListView>(Resource.Id.tagList);
            // Reloaded first: a sync may have given the row's tag its server id since the list was shown.
            list.ItemClick += (sender, e) => { LoadOptions(); OpenTag(options[e.Position].Id, false); };
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            LoadOptions();
        }

        void LoadOptions()
        {
            // options and the adapter share one list, so row positions index options.
            options = AndroidHelpers.TagsToGenericOptions(DatabaseRetrieval.AllRolesAndTags());
            list.Adapter = new GenericSelectDialog.GenericSelectDialogAdapter(Activity, options);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_add, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.menu_add)
                return base.OnOptionsItemSelected(item);

            var dialog = NewTagDialog.NewInstance(null);
            // Choosing Role passes true; any other choice makes a tag.
            dialog.OptionChosen += choice => OpenTag(0, choice == NewTagDialog.TagOrRole.Role);
            dialog.Show(FragmentManager, "newTag");
            return true;
        }

        void OpenTag(int tagId, bool isRole)
        {
            var intent = new Intent(Activity, typeof(TagEditScreen));
            intent.PutExtra("tagId", tagId);
            intent.PutExtra("isRole", isRole);
            StartActivity(intent);
        }
    }
}

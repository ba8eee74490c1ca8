/*
 * Activity that creates or edits one tag or role. The "tagId" extra picks which one, and 0 means a
 * new one whose kind comes from the "isRole" extra. Edits to the name and, for tags, the parent
 * role are written to the Tag object straight away. SomethingChanged swaps in a menu with a Done
 * item the first time anything changes. Done, the Yes of the back-key prompt and a confirmed
 * delete each save the Tag, start a full sync and close the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using LearningDiary.Common;
using GarraTro.RestModels;

using Android.Content.Res;
using Android.Graphics;



namespace LearningDiary.Android
{
    /// <summary>
    /// Orientation and screen-size changes are handled by the activity, so it is not recreated and
    /// the in-memory Tag and change flag survive rotation.
    /// </summary>
    [Activity(ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class TagEditScreen : Activity
    {
        Tag Tag;
        /// <summary>
        /// Set once and never cleared. This keeps later edits from re-inflating the menu and makes
        /// the back key ask before leaving.
        /// </summary>
        bool AnythingChanged;
        List<Tag> ParentRoles;
        /// <summary>
        /// Null until OnCreateOptionsMenu runs. Until then SomethingChanged does nothing, and
        /// AnythingChanged stays false.
        /// </summary>
        IMenu menu;

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            // Set screen content.
            SetContentView (Resource.Layout.layout_tag_role_edit_screen);

            // GetInt returns 0 when the key is absent, which takes the new-tag path.
            int tagId = Intent.Extras.GetInt ("tagId");

            TextView titlePrompt = FindViewById<TextView> (Resource.Id.tageditscreen_nameprompt);
            EditText editTitle = FindViewById<EditText> (Resource.Id.tageditscreen_editname);
            TextView rolePrompt = FindViewById<TextView> (Resource.Id.tageditscreen_parentroleprompt);
            Spinner typeSpinner = FindViewById<Spinner> (Resource.Id.tageditscreen_roleselect);
            Button delete = FindViewById<Button> (Resource.Id.tageditscreen_deletebutton);


            // Load tag if not a new one.
            if (tagId == 0) {
                Tag = new Tag ();
                Tag.TagId = Helpers.NextLocalId<Tag> ();
                Tag.IsParent = Intent.Extras.GetBoolean ("isRole");
                Title = "New " + (Tag.IsParent ? "role" : "tag");
                delete.Visibility = ViewStates.Gone;
            }
            else {
                Tag = DatabaseRetrieval.GetTag (tagId);
                Title = "Edit " + (Tag.IsParent ? "role" : "tag");
            }


            // Assign event handlers and assign user interface.
            titlePrompt.Text = (Tag.IsParent ? "Role" : "Tag") + " name";
            editTitle.Text = Tag.Title;
            // Each keystroke writes the title into Tag. An unsaved edit exists only in memory
            // until one of the save paths runs.
            editTitle.TextChanged += (a, c) => { Tag.Title = editTitle.Text; SomethingChanged (); };

            delete.Click += delegate {
                AlertDialog.Builder dialog = new AlertDialog.Builder (this);
                dialog.SetMessage ("Are you sure you want to delete this " + (Tag.IsParent ? "role" : "tag") + "?");

                dialog.SetPositiveButton ("Yes", delegate {
                    // Deletion sets a flag and saves the tag like any other edit, followed by a
                    // sync, rather than removing the record here.
                    Tag.Deleted = true;
                    DatabaseSaving.SaveToDatabase (Tag);
                    new Synchronizer ().SyncEverything ();
                    Finish ();
                });

                dialog.SetNegativeButton ("No", delegate {});

                dialog.Create ().Show ();
            };


            // Setup permitted parent types (only for tags).
            if (Tag.IsParent) {
                typeSpinner.Visibility = ViewStates.Gone;
                rolePrompt.Visibility = ViewStates.Gone;
                delete.Text = "Delete this role";
            }
            else {
                delete.Text = "Delete this tag";

                ParentRoles = new List <Tag> ();
                // A placeholder is always first. Choosing it stores its TagId, which is whatever a
                // new Tag holds by default, as ParentId.
                ParentRoles.Add (new Tag () { IsParent = true, Title = "None (generic tag)" });
                ParentRoles.AddRange (DatabaseRetrieval.AllRolesAndTags ().Where (t => t.IsParent));

                // If no role matches ParentId, the placeholder at 0 stays selected. If several
                // match, the last one wins.
                int selected = 0;
                for (int i = 0; i < ParentRoles.Count; i++) {
                    if (ParentRoles [i].TagId == Tag.ParentId) selected = i;
                }

                ParentRoleListAdaptor adaptor = new ParentRoleListAdaptor (this, Resource.Layout.support_simple_spinner_dropdown_item, ParentRoles);

                typeSpinner.Adapter = adaptor;
                // SetSelection may itself raise ItemSelected once the spinner is laid out; that
                // keeps the same parent, so it is not taken as a change.
                typeSpinner.SetSelection (selected);
                typeSpinner.ItemSelected += (sender, e) => {
                    // Ignores selections that keep the current parent, so re-selecting it does not
                    // count as a change.
                    if (Tag.ParentId == ParentRoles [e.Position].TagId) return;
                    Tag.ParentId = ParentRoles [e.Position].TagId;
                    SomethingChanged ();
                };
            }
        }

        public override bool OnCreateOptionsMenu (IMenu menu)
        {
            this.menu = menu;
            return base.OnCreateOptionsMenu (menu);
        }


        void SomethingChanged ()
        {
            // Only the first change, and only once the menu exists, clears the menu and inflates
            // menu_settings, which holds the Done item handled below.
            if (menu != null && !AnythingChanged) {
                AnythingChanged = true;
                menu.Clear ();
                MenuInflater.Inflate (Resource.Menu.menu_settings, menu);
            }
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_settings_done) {
                DatabaseSaving.SaveToDatabase (Tag);
                new Synchronizer ().SyncEverything ();
                Finish ();
            }
            return base.OnOptionsItemSelected (item);
        }


        /// <summary>
        /// Back with no changes leaves as usual. With changes it shows the prompt and returns false
        /// without calling base, so the screen stays until Yes or No, both of which call Finish.
        /// </summary>
        public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
        {

            if (keyCode == Keycode.Back && AnythingChanged) {

                AlertDialog.Builder dialog = new AlertDialog.Builder (this);
                dialog.SetMessage ("Save your changes?");

                dialog.SetPositiveButton ("Yes", delegate {
                    DatabaseSaving.SaveToDatabase (Tag);
                    new Synchronizer ().SyncEverything ();
                    Finish ();
                });

                dialog.SetNegativeButton ("No", delegate { Finish (); });

                dialog.Create ().Show ();

                return false;
            }

            return base.OnKeyDown(keyCode, e);
        }


        /// <summary>
        /// Spinner adapter over the ParentRoles list, adjusting only the layout of the rows the
        /// base adapter builds.
        /// </summary>
        public class ParentRoleListAdaptor : ArrayAdapter
        {
            public ParentRoleListAdaptor (Context context, int resource, IList objects) : base(context, resource, objects)
            {
            }

            public override View GetDropDownView (int position, View convertView, ViewGroup parent)
            {
                // Passes null instead of convertView, so each drop-down row is built fresh. It
                // also turns off the drop-down list's vertical scroll bar.
                View view = base.GetDropDownView (position, null, parent);
                parent.VerticalScrollBarEnabled = false;
                return view;
            }

            public override View GetView (int position, View convertView, ViewGroup parent)
            {
                TextView view = (TextView) base.GetView (position, convertView, parent);

                // Padding is in pixels and depends on the theme: 4 left and 10 top under the
                // material theme, otherwise 10 left and no top padding.
                if (AndroidHelpers.IsMaterialTheme ()) {
                    view.SetPadding (4, 10, 0, 0);
                } else {
                    view.SetPadding (10, 0, 0, 0);
                }

                return view;
            }
        }
    }
}

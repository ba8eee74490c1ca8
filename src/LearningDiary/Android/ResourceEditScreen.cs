/*
 * Edits one entry in memory. OnCreate loads the entry, or makes a new one for the template, then
 * fetches the template's properties and the entry's values, and keeps the visible properties in
 * Shown, which the row adapter and row clicks both index. A tapped row goes to EditValue, whose
 * editor writes into that property and calls ValueChanged to redraw the rows and mark the screen
 * changed. The first change swaps the options menu for the done item. The done item, the delete
 * dialog and Back's save prompt all go through Save, which stores the entry with its set values,
 * runs a full sync and finishes when the sync reports back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using LearningDiary.Common;
using GarraTro.RestModels;

namespace LearningDiary.Android
{
    /// <summary>
    /// Edits an entry: its title, its tags and one row per property of its template, under its
    /// region. Nothing is stored in the database until the user saves.
    /// </summary>
    [Activity(ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ResourceEditScreen : Activity
    {
        /// <summary>
        /// The entry being edited. Its title, tags, values and deleted flag are changed on it in
        /// place and only written out by Save.
        /// </summary>
        ResourceWithProperties Entry;
        /// <summary>
        /// The rows on screen, in list order. A click's position and the adapter's index both point
        /// into this list, so it must not be reordered apart from the list.
        /// </summary>
        List<ResourceWithProperties.PropertyWithValue> Shown;
        /// <summary>
        /// The template's regions in their order, used both to sort the properties and to find each
        /// row's heading.
        /// </summary>
        List<PropertyRegion> Regions;
        PropertyAdapter adapter;
        /// <summary>
        /// Set at the first recorded change and never reset. It decides the save menu and whether
        /// Back asks to save.
        /// </summary>
        bool AnythingChanged;
        /// <summary>
        /// Null until the options menu is created; SomethingChanged needs it to swap in the done
        /// item.
        /// </summary>
        IMenu menu;

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            SetContentView (Resource.Layout.layout_resource_edit_screen);

            // A resourceId of 0 means a new entry of the template given by templateId.
            int resourceId = Intent.Extras.GetInt ("resourceId");
            int templateId = Intent.Extras.GetInt ("templateId");

            EditText editTitle = FindViewById<EditText> (Resource.Id.resourceeditscreen_edittitle);
            TextView tags = FindViewById<TextView> (Resource.Id.resourceeditscreen_tags);
            ListView properties = FindViewById<ListView> (Resource.Id.resourceeditscreen_properties);
            Button delete = FindViewById<Button> (Resource.Id.resourceeditscreen_deletebutton);

            // The name in the title comes from the intent's templateId, for existing entries as
            // well as new ones.
            var template = DatabaseRetrieval.GetTemplate (templateId);
            if (resourceId == 0) {
                Entry = new ResourceWithProperties (new GarraTro.RestModels.Resource (templateId));
                // The id is set here because the values are looked up below by Entry.ResourceId,
                // and Save stamps it on each value.
                Entry.ResourceId = Helpers.NextLocalId<GarraTro.RestModels.Resource> ();
                Entry.AppraisalId = new Settings ().Load ().CurrentAppraisalId;
                Title = "New " + template.Name;
                // A new entry has nothing stored yet, so there is nothing to delete.
                delete.Visibility = ViewStates.Gone;
            }
            else {
                Entry = new ResourceWithProperties (DatabaseRetrieval.GetResource (resourceId));
                Title = "Edit " + template.Name;
            }

            // Hidden properties keep their values through a save but get no row. Rows follow the
            // regions' order, then the properties' weight.
            Regions = DatabaseRetrieval.PropertyRegionsForTemplate (templateId);
            // LINQ's OrderBy is stable, so the order PropertiesForTemplate gives is kept within
            // each region. A property whose region is not in Regions gets index -1 and sorts
            // first: regions [A, B], with p1 in B, p2 in A and p3 in neither, give p3, p2, p1.
            Entry.SetProperties (DatabaseRetrieval.PropertiesForTemplate (templateId, true)
                .OrderBy (p => Regions.FindIndex (r => r.PropertyRegionId == p.PropertyRegionId)).ToList (),
                DatabaseRetrieval.ValuesForResource (Entry.ResourceId));
            // Built once. Hidden properties stay only in Entry.Properties, which Save reads.
            Shown = Entry.Properties.Where (p => !p.Hidden).ToList ();

            editTitle.Text = Entry.Title;
            // Every keystroke copies the whole text into the entry and counts as a change.
            editTitle.TextChanged += (a, c) => { Entry.Title = editTitle.Text; SomethingChanged (); };

            tags.Text = TagsText ();
            tags.Click += delegate {
                // The entry's current tag ids mark which options start selected.
                var options = AndroidHelpers.TagsToGenericOptions (DatabaseRetrieval.AllRolesAndTags (), Entry.TagIdsArray);
                var dialog = GenericSelectDialog.NewInstance (null, "Tags & roles", "Done", "You have no tags or roles yet", true);
                dialog.Options = options;
                dialog.OnOptionSelected += option => {
                    // Rebuilds the ids from every option flagged Selected when the handler runs,
                    // joined with commas: ids 3 and 7 give "3,7".
                    Entry.TagIds = string.Join (",", options.Where (o => o.Selected).Select (o => o.Id));
                    tags.Text = TagsText ();
                    SomethingChanged ();
                };
                dialog.Show (FragmentManager, "tags");
            };

            adapter = new PropertyAdapter (this);
            properties.Adapter = adapter;
            // e.Position is an index into Shown, the same list the adapter draws.
            properties.ItemClick += (sender, e) => EditValue (Shown [e.Position]);

            delete.Click += delegate {
                AlertDialog.Builder dialog = new AlertDialog.Builder (this);
                dialog.SetMessage ("Are you sure you want to delete this entry?");

                dialog.SetPositiveButton ("Yes", delegate {
                    // Deletion is a flag saved with the entry, so the sync can pass it on.
                    Entry.Deleted = true;
                    Save ();
                });

                dialog.SetNegativeButton ("No", delegate {});

                dialog.Create ().Show ();
            };
        }

        string TagsText ()
        {
            // The titles keep the order of AllRolesAndTags, not the order of the ids in TagIds.
            var titles = DatabaseRetrieval.AllRolesAndTags ().Where (t => Entry.TagIdsArray.Contains (t.TagId)).Select (t => t.Title);
            return titles.Any () ? string.Join (", ", titles) : "No tags or roles";
        }

        /// <summary>
        /// Dates take the date picker, options and yes/no a list to choose from, the rest a text.
        /// </summary>
        void EditValue (ResourceWithProperties.PropertyWithValue property)
        {
            if (property.Primitive == "Date") {
                // A property with no date opens the picker at today.
                var picker = DatePickerFragment.NewInstance (property.Name, property.ValueDate ?? DateTime.Today);
                picker.DateSelected = date => { property.ValueDate = date; ValueChanged (); };
                picker.Show (FragmentManager, DatePickerFragment.TAG);
            }
            else if (property.Primitive == "Boolean" || !string.IsNullOrEmpty (property.OptionValue)) {
                var options = new List<GenericOption> ();
                if (property.Primitive == "Boolean") {
                    // Yes and No store 1 and 0 in ValueInt; with no value yet, neither starts
                    // selected.
                    options.Add (new GenericOption { Id = 1, Title = "Yes", Selected = property.ValueInt == 1 });
                    options.Add (new GenericOption { Id = 0, Title = "No", Selected = property.ValueInt == 0 });
                }
                else {
                    var read = Helpers.ReadOptions (property.OptionValue);
                    // Each key's title is what the user sees. The key rides in Detail because the
                    // key, not the title, is what gets stored in ValueString.
                    foreach (string key in read)
                        options.Add (new GenericOption { Title = read [key], Detail = key, Selected = key == property.ValueString });
                }

                var dialog = GenericSelectDialog.NewInstance (null, property.Name, "Close", "No options", false);
                dialog.Options = options;
                dialog.OnOptionSelected += option => {
                    if (property.Primitive == "Boolean") property.ValueInt = option.Id;
                    else property.ValueString = option.Detail;
                    ValueChanged ();
                    // One pick closes the dialog, so this is a single choice.
                    dialog.Dismiss ();
                };
                dialog.Show (FragmentManager, "options");
            }
            else {
                var dialog = MultilineTextEditDialog.NewInstance (property.Name, ValueText (property));
                dialog.EditingFinished += () => {
                    // Closing with the text unchanged records no change, so nothing is redrawn and
                    // the save menu does not appear.
                    if (dialog.Text == ValueText (property)) return;
                    if (property.Primitive == "Decimal" || property.Primitive == "Int") {
                        decimal number;
                        // Both kinds go into ValueInt as a decimal: "2.5" stays 2.5 even for an
                        // Int, and text that does not parse, empty text included, clears the value
                        // to null.
                        property.ValueInt = decimal.TryParse (dialog.Text, out number) ? number : (decimal?) null;
                    }
                    else property.ValueString = dialog.Text;
                    ValueChanged ();
                };
                dialog.Show (FragmentManager, MultilineTextEditDialog.TAG);
            }
        }

        static string ValueText (ResourceWithProperties.PropertyWithValue property)
        {
            // A row with no value of any kind shows blank.
            if (property.ValueInt == null && property.ValueDate == null && property.ValueString == null) return string.Empty;
            // Day without a leading zero, short month name and four-digit year, in the current
            // culture.
            if (property.Primitive == "Date") return string.Format ("{0:d MMM yyyy}", property.ValueDate);
            if (property.Primitive == "Boolean") return (bool) property.GetValue () ? "Yes" : "No";
            // An option shows its title; when the stored key gives no title, the key itself is
            // shown.
            if (!string.IsNullOrEmpty (property.OptionValue)) return Helpers.ReadOptions (property.OptionValue) [property.ValueString] ?? property.ValueString;
            // Numbers get at most two decimals: 2.50 shows as 2.5, 3 as 3 and 1.239 as 1.24.
            return string.Format ("{0:0.##}", property.GetValue ());
        }

        void ValueChanged ()
        {
            // Rows are redrawn from Shown, picking up the value just written.
            adapter.NotifyDataSetChanged ();
            SomethingChanged ();
        }

        void Save ()
        {
            // Only properties with some value are stored, hidden ones included. A value cleared to
            // null is left out, such as a number whose text did not parse.
            var values = Entry.Properties.Where (p => p.ValueInt.HasValue || p.ValueDate.HasValue || p.ValueString != null)
                .Select (p => new PropertyValue { ResourceId = Entry.ResourceId, PropertyId = p.PropertyId, ValueInt = p.ValueInt, ValueDate = p.ValueDate, ValueString = p.ValueString })
                .ToList ();
            Entry.SaveToDatabase (values);
            // The editor closes when its sync is done, so the list reloads with the server's id.
            var sync = new Synchronizer ();
            // Finish goes through RunOnUiThread, so the screen closes on the UI thread whichever
            // thread raises SyncComplete.
            sync.SyncComplete += result => RunOnUiThread (Finish);
            sync.SyncEverything ();
        }

        public override bool OnCreateOptionsMenu (IMenu menu)
        {
            // Kept so that SomethingChanged can replace the menu's items later.
            this.menu = menu;
            return base.OnCreateOptionsMenu (menu);
        }

        void SomethingChanged ()
        {
            // The save menu appears with the first change.
            if (menu != null && !AnythingChanged) {
                AnythingChanged = true;
                // The current items are cleared before menu_settings is inflated, so its done item
                // replaces them rather than joining them.
                menu.Clear ();
                MenuInflater.Inflate (Resource.Menu.menu_settings, menu);
            }
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_settings_done) {
                // Save does not close the screen itself; the screen closes once the sync finishes.
                Save ();
            }
            return base.OnOptionsItemSelected (item);
        }

        public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
        {
            // With unsaved changes, Back is consumed and the dialog decides whether to finish.
            if (keyCode == Keycode.Back && AnythingChanged) {

                AlertDialog.Builder dialog = new AlertDialog.Builder (this);
                dialog.SetMessage ("Save your changes?");

                // Yes saves and leaves the closing to the sync. No closes the screen and drops the
                // changes kept in memory.
                dialog.SetPositiveButton ("Yes", delegate { Save (); });

                dialog.SetNegativeButton ("No", delegate { Finish (); });

                dialog.Create ().Show ();

                return false;
            }

            return base.OnKeyDown (keyCode, e);
        }

        /// <summary>
        /// Reads screen.Shown on every call instead of copying it, so NotifyDataSetChanged is
        /// enough to show new values.
        /// </summary>
        public class PropertyAdapter : BaseAdapter<ResourceWithProperties.PropertyWithValue>
        {
            ResourceEditScreen screen;

            public PropertyAdapter (ResourceEditScreen screen)
            {
                this.screen = screen;
            }

            public override long GetItemId (int position)
            {
                return position;
            }

            public override ResourceWithProperties.PropertyWithValue this [int position] {
                get { return screen.Shown [position]; }
            }

            public override int Count {
                get { return screen.Shown.Count; }
            }

            public override View GetView (int position, View convertView, ViewGroup parent)
            {
                var property = this [position];
                // A recycled row keeps the previous row's state, so the heading's visibility and
                // text are set on every call below.
                View view = convertView ?? screen.LayoutInflater.Inflate (Resource.Layout.resource_edit_property_row, null);

                // A region's heading shows above its first row.
                var region = screen.Regions.FirstOrDefault (r => r.PropertyRegionId == property.PropertyRegionId);
                var heading = view.FindViewById<TextView> (Resource.Id.regionName);
                // After the sort, rows are grouped by region, so this holds once per region:
                // regions A, A, B put headings on rows 0 and 2.
                bool first = position == 0 || this [position - 1].PropertyRegionId != property.PropertyRegionId;
                // A property whose region is not among Regions gets no heading and empty heading
                // text.
                heading.Visibility = region != null && region.ShowTitle && first ? ViewStates.Visible : ViewStates.Gone;
                heading.Text = region == null ? string.Empty : region.Name;

                view.FindViewById<TextView> (Resource.Id.propertyName).Text = property.Name;
                view.FindViewById<TextView> (Resource.Id.propertyValue).Text = ValueText (property);
                return view;
            }
        }
    }
}

/*
 * Lists the stored entries that are not flagged deleted, each with its template name and display
 * date. LoadResources queries the database again on every resume and after each pull-to-refresh
 * sync. It then puts a new adapter on the same list it keeps in the resources field, so a tapped
 * row's position finds its entry. Existing and new entries both open ResourceEditScreen through
 * OpenResource; a new one gets resource id 0 and the template chosen in NewResourceDialog.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using GarraTro.RestModels;
using LearningDiary.Common;

namespace LearningDiary.Android
{
    /// <summary>
    /// The diary: the entries, newest first; pull to sync, the add item makes a new entry from a
    /// template, a row opens its entry.
    /// </summary>
    public class ResourcesFragment : Fragment
    {
        List<ResourceWithProperties> resources;
        ListView list;

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Without this, the fragment's add item is never put in the menu.
            SetHasOptionsMenu(true);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ResourcesFragment, container, false);
            list = view.FindViewById<ListView>(Resource.Id.resourceList);
            var refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            list.SetOnScrollListener(new RefresherAwareOnScrollListener(list, refresher));
            refresher.Refresh += (sender, e) =>
            {
                var sync = new Synchronizer();
                // The spinner is stopped and the list reloaded on the UI thread, whatever thread
                // raises SyncComplete.
                sync.SyncComplete += result => Activity.RunOnUiThread(() =>
                {
                    refresher.Refreshing = false;
                    LoadResources();
                });
                sync.SyncEverything();
            };
            // The position indexes resources, the list that the current adapter was made from.
            list.ItemClick += (sender, e) => OpenResource(resources[e.Position].ResourceId, resources[e.Position].TemplateId);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reloading here picks up whatever the editor saved or deleted before it closed.
            LoadResources();
        }

        void LoadResources()
        {
            // Deleted entries stay in the table with their flag and are only filtered out here.
            var notDeleted = App.Database.Table<GarraTro.RestModels.Resource>().Where(r => r.Deleted == false).ToList();
            // An entry whose DateForDisplay is default(DateTime), the earliest value, sorts after
            // all the others.
            resources = DatabaseRetrieval.ResourcesToResourcesWithProperties(notDeleted).OrderByDescending(r => r.DateForDisplay).ToList();
            list.Adapter = new ResourcesAdapter(Activity, resources);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_add, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.menu_add)
                return base.OnOptionsItemSelected(item);

            var dialog = NewResourceDialog.NewInstance(null);
            // Resource id 0 tells the editor to make a new entry of the chosen template.
            dialog.TemplateChosen += templateId => OpenResource(0, templateId);
            dialog.Show(FragmentManager, "newResource");
            return true;
        }

        void OpenResource(int resourceId, int templateId)
        {
            var intent = new Intent(Activity, typeof(ResourceEditScreen));
            intent.PutExtra("resourceId", resourceId);
            intent.PutExtra("templateId", templateId);
            StartActivity(intent);
        }

        public class ResourcesAdapter : BaseAdapter<ResourceWithProperties>
        {
            Activity context;
            List<ResourceWithProperties> resources;
            /// <summary>
            /// Built once per adapter, so once per load. Every entry's TemplateId must be a key
            /// here, since GetView indexes it directly.
            /// </summary>
            Dictionary<int, string> templateNames = DatabaseRetrieval.AllTemplates().ToDictionary(t => t.TemplateId, t => t.Name);

            public ResourcesAdapter(Activity context, List<ResourceWithProperties> resources)
            {
                this.context = context;
                this.resources = resources;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override ResourceWithProperties this[int position]
            {
                get { return resources[position]; }
            }

            public override int Count
            {
                get { return resources.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var resource = resources[position];
                // A recycled cell is reused as is; both of its texts are overwritten below.
                View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.new_resource_cell, null);
                view.FindViewById<TextView>(Resource.Id.nameText).Text = resource.Title;
                // The date is the entry's "Date" property, when it has one.
                view.FindViewById<TextView>(Resource.Id.description).Text = templateNames[resource.TemplateId] +
                    (resource.DateForDisplay == default(System.DateTime) ? "" : string.Format(", {0:d MMM yyyy}", resource.DateForDisplay));
                return view;
            }
        }
    }
}

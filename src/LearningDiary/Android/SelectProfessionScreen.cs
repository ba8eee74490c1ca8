/*
 * Lists the professions read from the local database and marks the one stored in settings with
 * bold red text. Tapping a row saves that profession's id to settings, passes the settings to the
 * synchronizer and closes with an OK result. The adapter and the click handler index the same
 * AllProfessions list, so a row's position maps straight to a profession.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GarraTro.RestModels;
using LearningDiary.Common;
using System.Xml.Serialization;


namespace LearningDiary.Android
{
    [Activity(Label = "Select your profession")]
    public class SelectProfessionScreen : ListActivity
    {
        List<Profession> AllProfessions;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            AllProfessions = DatabaseRetrieval.Professions();
            var settings = new LearningDiary.Common.Settings().Load();
            ListAdapter = new SelectProfessionAdapter(this, AllProfessions, settings.ProfessionId);
        }

        protected override void OnListItemClick(ListView l, View v, int position, long id)
        {
            var profession = AllProfessions[position];

            // Settings are loaded again, and only ProfessionId is changed before saving.
            var settings = new LearningDiary.Common.Settings().Load();
            settings.ProfessionId = profession.ProfessionId;
            settings.Save();
            new Synchronizer().UpdateProfession(settings);

            // tell the system we're ok and then finish
            this.SetResult(Result.Ok);
            this.Finish();
        }

        public class SelectProfessionAdapter : BaseAdapter<Profession>
        {
            Activity context;
            List<Profession> options;
            int selectedProfessionId;

            public SelectProfessionAdapter(Activity context, List<Profession> options, int selectedProfessionId)
            {
                this.context = context;
                this.options = options;
                this.selectedProfessionId = selectedProfessionId;
            }

            /// <summary>
            /// The row position doubles as the item id.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            public override Profession this[int position]
            {
                get { return options[position]; }
            }

            public override int Count
            {
                get { return options.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var option = options[position];

                // A fresh row is inflated on every call. Since the bold red styling is only ever
                // set and never cleared, it can't carry over to another row.
                View view = context.LayoutInflater.Inflate(Resource.Layout.SelectorRow, null);
                TextView textview = view.FindViewById<TextView>(Resource.Id.textview);
                textview.Text = option.Name;

                if (option.ProfessionId == selectedProfessionId)
                {
                    textview.SetTypeface(textview.Typeface, TypefaceStyle.Bold); 
                    textview.SetTextColor(context.Resources.GetColor(Resource.Color.LDRed)); 
                }

                return view;
            }
        }
    }
}

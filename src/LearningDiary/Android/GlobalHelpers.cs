/*
 * Dialog fragments that each collect one choice or piece of text from the user and report it
 * through a public delegate or event: a date picker, a list of options with single or multiple
 * selection, a multiline text editor, a template chooser and a tag-or-role chooser. Each is built
 * through a static NewInstance that sets private fields directly on the new object, so callers
 * create it that way and attach handlers before showing it. Except for the date picker, which
 * builds a stock dialog in OnCreateDialog, each inflates its own layout in OnCreateView, hides the
 * window title and closes itself through Dismiss after a pick or a close tap. The option dialog
 * and its adapter share one Options list, so the Selected flags a tap changes are exactly what the
 * adapter draws on the next bind.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.OS;

using LearningDiary.Common;
using GarraTro.RestModels;
using Android.Content.Res;
using RestSharp;
using RestSharp.Deserializers;

using Android.Graphics;



using Math = System.Math;
using View = Android.Views.View;

using Stream = System.IO.Stream;
using FileMode = System.IO.FileMode;
using FileAccess = System.IO.FileAccess;
using FileShare = System.IO.FileShare;
using File = System.IO.File;
 


namespace LearningDiary.Android
{
	public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener 
	{
        /// <summary>
        /// Built from the class name, upper-cased and prefixed with "X:".
        /// </summary>
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();

        string _title;
        DateTime initialDate;
        /// <summary>
        /// Starts as an empty delegate, so OnDateSet can invoke it without a null check even when
        /// no handler was added.
        /// </summary>
        public Action<DateTime> DateSelected = delegate {};

        /// <summary>
        /// The title and date are kept only in fields, not in Arguments, so they hold values only
        /// when the fragment is created here.
        /// </summary>
        public static DatePickerFragment NewInstance (string title, DateTime date)
        {
            return new DatePickerFragment {
                _title = title,
                initialDate = date
            };
        }

        public override Dialog OnCreateDialog (Bundle savedInstanceState)
        {
            // DateTime months run from 1 to 12 but the picker counts from 0, so 15 March is passed
            // as month 2.
            var dialog = new DatePickerDialog(Activity, this, initialDate.Year, initialDate.Month - 1, initialDate.Day);
            dialog.SetTitle(_title);
            return dialog;
        }

        public void OnDateSet (DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Turns the picker's 0-based month back into 1 to 12. The result is two hours past
            // midnight of the chosen day. For example, year 2020, month 0 and day 5 give 5 January
            // 2020 02:00.
            var dt = new DateTime (year, monthOfYear + 1, dayOfMonth).AddHours (2);
            DateSelected (dt);
        }
	}
}

namespace LearningDiary.Android
{
	/// <summary>
	/// One row of GenericSelectDialog. The adapter draws Title and Bold, and Selected drives the
	/// row's tick and colour.
	/// </summary>
	public class GenericOption
	{
		public int Id { get; set; }
		public string Title { get; set; }
        public string Detail { get; set; }
		public bool IsOther { get; set; }
		public bool Selected { get; set; }

        public bool Bold { get; set; }
	}

    public class GenericSelectDialog : DialogFragment
	{
	    /// <summary>
	    /// Must be filled by the caller before the view is created. Taps change the Selected flags
	    /// on these same objects, so the caller's list shows the result.
	    /// </summary>
	    public List <GenericOption> Options;

	    string _titleText;
	    string _closeText;
	    bool _multiSelect;
	    string _noItemsText;

	    public static GenericSelectDialog NewInstance (Bundle bundle, string titleText, string closeText, string noItemsText, bool multiSelect = false)
	    {
		    // The fields are set only in NewInstance. A fragment rebuilt by the system through the
		    // default constructor has them empty and Options null, so it closes at once.
		    return new GenericSelectDialog {
			    Arguments = bundle,
			    _titleText = titleText,
			    _closeText = closeText,
			    _noItemsText = noItemsText,
                _multiSelect = multiSelect
			};
	    }

	    /// <summary>
	    /// Raised before the base dismissal on every dismissal, including the close button and the
	    /// early Dismiss when Options is null.
	    /// </summary>
	    public override void OnDismiss (IDialogInterface dialog)
	    {
		    if (OnDismissing != null) OnDismissing ();
		    base.OnDismiss (dialog);
	    }

	    public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// With no list to show, the dialog closes at once and returns no view.
			if (Options == null) {
				Dismiss ();
				return null;
			}
			var view = inflater.Inflate (Resource.Layout.generic_select_dialog, container, false);

            // Hides the dialog's own title bar. The title is shown instead by the layout's
            // titleText.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            var title = view.FindViewById <TextView> (Resource.Id.titleText);
			title.Text = _titleText;

			var closeButton = view.FindViewById <TextView> (Resource.Id.closeText);
			closeButton.Text = _closeText;
			closeButton.Click += delegate {
				Dismiss ();
			};

		    ListView lv = view.FindViewById <ListView> (Resource.Id.list);

            lv.Adapter = new GenericSelectDialogAdapter (Activity, Options);
            lv.ItemClick += (sender, e) => {
                // In multi-select mode a tap flips only the tapped option, leaves the others as
                // they are and rebinds nothing, so the row is updated directly below.
                if (_multiSelect) {
                    Options[e.Position].Selected = !Options[e.Position].Selected;
                }
                else {
                    // In single-select mode, exactly the tapped option ends up selected. The rows
                    // are rebound, so the tick leaves the row that had it.
                    for (int i = 0; i < Options.Count; i++) {
                        Options [i].Selected = i == e.Position;
                    }
                    ((GenericSelectDialogAdapter) lv.Adapter).NotifyDataSetChanged ();
                }

                // Redraws the tapped row at once from its new flag, without waiting for the
                // adapter to rebind.
                UpdateSelectedTick (e.View, Options [e.Position].Selected);

                // The handler gets the option after its flag has changed. The dialog stays open in
                // both modes.
                if (OnOptionSelected != null) OnOptionSelected (Options [e.Position]);
            };

			var noOptionsText = view.FindViewById<TextView> (Resource.Id.noItemsText);


			// An empty list shows the noItemsText message in place of rows.
			if (Options.Any ()) {
				noOptionsText.Visibility = ViewStates.Gone;
			} else {
				noOptionsText.Visibility = ViewStates.Visible;
				noOptionsText.Text = _noItemsText;
			}


			return view;
		}

        /// <summary>
        /// Holds the same list reference as the dialog, so flags changed there appear on the next
        /// GetView. Item ids are simply positions.
        /// </summary>
        public class GenericSelectDialogAdapter : BaseAdapter<GenericOption> {
            Activity context;
            List<GenericOption> options;

            public GenericSelectDialogAdapter (Activity context, List<GenericOption> options) {
                this.context = context;
                this.options = options;
            }

            public override long GetItemId (int position)
            {
                return position;
            }

            public override GenericOption this [int position] {  
                get { return options [position]; }
            }

            public override int Count {
                get { return options.Count; }
            }

            public override View GetView (int position, View convertView, ViewGroup parent)
            {
                var item = options [position];
                View view = convertView;
                // A recycled row keeps the old text and tick, so every field is set again below.
                if (view == null) // no view to re-use, create new
                    view = context.LayoutInflater.Inflate (Resource.Layout.generic_select_dialog_item, null);

                var titleText = view.FindViewById<TextView> (Resource.Id.nameText);
                titleText.Text = item.Title;
                // Keeps the current typeface and picks the bold style only for options marked
                // Bold.
                titleText.SetTypeface (titleText.Typeface, item.Bold ? TypefaceStyle.Bold : TypefaceStyle.Normal);

				UpdateSelectedTick(view, item.Selected);

                return view;
            }
        }

		/// <summary>
		/// Static so that both the adapter and the click handler can use it. The row must contain
		/// nameText and selectedImg. A selected row shows the image and green text (RGB 39, 174,
		/// 96). Otherwise the image becomes Invisible, keeping its space so the text does not
		/// shift, and the text turns black.
		/// </summary>
		public static void UpdateSelectedTick (View view, bool selected)
		{
			var titleText = view.FindViewById<TextView> (Resource.Id.nameText);
			var selectedImg = view.FindViewById<ImageView> (Resource.Id.selectedImg);

			if (selected) {
				selectedImg.Visibility = ViewStates.Visible;
				titleText.SetTextColor (new Color (39, 174, 96));
			} else {
				selectedImg.Visibility = ViewStates.Invisible;
				titleText.SetTextColor (Color.Black);
			}
		}

		/// <summary>
		/// May have no handlers, so each raise checks for null first.
		/// </summary>
		public event Action <GenericOption> OnOptionSelected;
		public event Action OnDismissing;
	}
}

namespace LearningDiary.Android
{
    public class MultilineTextEditDialog : DialogFragment
    {
        public static readonly string TAG = "X:" + typeof(MultilineTextEditDialog).Name.ToUpper();
        string _title;
        string _initialText;
        EditText editText;

        /// <summary>
        /// Reads the live EditText and trims it. The field is null until OnCreateView has run, so
        /// this can only be read after the view exists.
        /// </summary>
        public string Text { get { return editText.Text.Trim(); } }

        public static MultilineTextEditDialog NewInstance (string title, string text)
        {
            return new MultilineTextEditDialog {
                _title = title,
                _initialText = text
            };
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.multiline_text_edit_dialog, container, false);
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            editText = view.FindViewById<EditText> (Resource.Id.editText);
            editText.Text = _initialText;

            view.FindViewById<TextView> (Resource.Id.titleText).Text = _title;

            view.FindViewById<TextView> (Resource.Id.doneText).Click += delegate {
                // Dismiss triggers OnDismiss, which raises EditingFinished, so handlers run once on
                // Done as on any other dismissal.
                Dismiss ();
            };

            return view;
        }


        /// <summary>
        /// Raised before the base dismissal, so handlers run while the fragment still holds its
        /// EditText and can read Text.
        /// </summary>
        public override void OnDismiss (IDialogInterface dialog)
        {
            if (EditingFinished != null) EditingFinished ();
            base.OnDismiss (dialog);
        }

        public event Action EditingFinished;
    }
}

namespace LearningDiary.Android
{
	/// <summary>
	/// Lists the templates for the current profession. A tap reports the template's TemplateId and
	/// closes the dialog.
	/// </summary>
	public class NewResourceDialog : DialogFragment
	{
		List <Template> templates;

		public static NewResourceDialog NewInstance (Bundle bundle)
		{
			return new NewResourceDialog {
				Arguments = bundle
			};
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.new_resource_dialog, container, false);
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

			view.FindViewById <TextView> (Resource.Id.closeText).Click += delegate {
				Dismiss ();
			};

			// Reloaded each time the view is created. The same list goes to the adapter, so a
			// click position indexes the row that was tapped.
			templates = Helpers.TemplatesForCurrentProfession ();

			var list = view.FindViewById <ListView> (Resource.Id.list);

			list.Adapter = new NewResourceFragmentAdapter (Activity, templates);
			list.ItemClick += (sender, e) => {
				var template = templates [e.Position];
				// The handler runs before Dismiss, while the dialog is still showing.
				if (TemplateChosen != null) TemplateChosen (template.TemplateId);
				Dismiss ();
			};

			return view;
		}

		/// <summary>
		/// Draws each template's name plus an optional description. Item ids are positions.
		/// </summary>
		public class NewResourceFragmentAdapter : BaseAdapter<Template> {
			Activity context;
			List<Template> templates;

			public NewResourceFragmentAdapter (Activity context, List<Template> templates) {
				this.context = context;
				this.templates = templates;
			}

			public override long GetItemId (int position)
			{
				return position;
			}

			public override Template this [int position] {  
				get { return templates [position]; }
			}

			public override int Count {
				get { return templates.Count; }
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var template = templates [position];
				View view = convertView;
				if (view == null) // no view to re-use, create new
					view = context.LayoutInflater.Inflate(Resource.Layout.new_resource_cell, null);
				view.FindViewById<TextView> (Resource.Id.nameText).Text = template.Name;

				// A description is shown only when it adds something. It must differ from the
				// name, not contain "record", and differ in length by more than one character. For
				// example, with the name "Notes", the description "Note" is hidden, also on a
				// recycled view.
				if (template.Name != template.Description && !template.Description.Contains ("record") && Math.Abs (template.Name.Length - template.Description.Length) > 1) {
					view.FindViewById<TextView> (Resource.Id.description).Text = template.Description;
				}
				else view.FindViewById<TextView> (Resource.Id.description).Text = string.Empty;

				return view;
			}
		}

		public event Action <int> TemplateChosen;
	}
}

namespace LearningDiary.Android
{
	/// <summary>
	/// Offers two buttons. Each one reports Role or Tag and then dismisses, so closing the dialog
	/// any other way reports nothing.
	/// </summary>
	public class NewTagDialog : DialogFragment
	{
        public enum TagOrRole { Tag, Role };

		public static NewTagDialog NewInstance (Bundle bundle)
		{
			return new NewTagDialog {
				Arguments = bundle
			};
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.new_tag_dialog, container, false);
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

            Button roleButton = view.FindViewById <Button> (Resource.Id.role);
            Button tagButton = view.FindViewById <Button> (Resource.Id.tag);

			roleButton.Click += (sender, e) => { if (OptionChosen != null) OptionChosen(TagOrRole.Role); Dismiss (); };
			tagButton.Click += (sender, e) => { if (OptionChosen != null) OptionChosen(TagOrRole.Tag); Dismiss (); };

			return view;
		}

        public event Action <TagOrRole> OptionChosen;
	}
}

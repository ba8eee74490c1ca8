/*
 * Keeps a swipe-to-refresh control enabled only while its list is scrolled to the very top, so
 * scrolling back up inside the list is not taken as a refresh pull.
 */
using System;
using Android.Widget;
using Android.Content;
using SupportV4 = Android.Support.V4.Widget;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace LearningDiary.Android
{
	public class RefresherAwareOnScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
	{
		private ListView _listView;
		private SupportV4.SwipeRefreshLayout _refresher;
		public RefresherAwareOnScrollListener(ListView listView, SupportV4.SwipeRefreshLayout refresher)
		{
			_listView = listView;
			_refresher = refresher;
		}
		public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			var topRowVerticalPosition =
				(_listView == null || _listView.ChildCount == 0) ?
				0 : _listView.GetChildAt(0).Top;
			// If the list is scrolled 10 pixels into its first row, Top is -10 and refresh is
			// disabled; an empty list counts as 0, so refresh stays enabled.
			_refresher.Enabled = firstVisibleItem == 0 && !(topRowVerticalPosition < 0);
		}

		public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
		{

		}
	}
}

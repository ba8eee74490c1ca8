using System;
using Android.App;
using Android.Views;
namespace LearningDiary.Android
{
	/// <summary>
	/// Carries the drawer view and its integer state to drawer change handlers.
	/// </summary>
	public class ActionBarDrawerEventArgs : EventArgs
	{
		public ActionBarDrawerEventArgs(View view, int state)
		{
			DrawerView = view;
			DrawerState = state;
		}

		public View DrawerView { get; private set; }
		public int DrawerState { get; private set; }
	}
	public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}

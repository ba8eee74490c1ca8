/*
 * Declares the handler signature for action bar drawer change events.
 */
using System;
using Android.App;
using Android.Views;
namespace LearningDiary.Android
{
	public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}

// Plays the Android host's part through the stand-in in stubs/Mono.Android: on the main thread it creates the
// activity that the app marks MainLauncher, taps as a user would and prints what the screen then shows.
// Usage: dotnet run --project example -- DOW FROM TO HOUR DIST [ROW]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Id = ProjectJigoku.Resource.Id;

var choice = args.Select (int.Parse).ToArray ();
Looper.PrepareMainLooper ();
var launcher = typeof (Id).Assembly.GetTypes ().Single (type => type.GetCustomAttribute<ActivityAttribute> ()?.MainLauncher == true);
var activity = (Activity) Activator.CreateInstance (launcher);
activity.PerformCreate (null);

activity.FindViewById<View> (Id.display).PerformClick ();
var spinners = new[] { Id.schoolday, Id.placefrom, Id.placeto, Id.whattime, Id.departarrive };
for (var i = 0; i < spinners.Length; i++)
	activity.FindViewById<Spinner> (spinners [i]).SetSelection (choice [i]);
activity.FindViewById<Button> (Id.searchButton).PerformClick ();
if (!Looper.MainLooper.Loop (() => Dialog.Last is not ProgressDialog { IsShowing: true }, TimeSpan.FromSeconds (30)))
	Console.WriteLine ("The search did not end within 30 seconds.");

Console.WriteLine (string.Join (" ", Texts (activity.FindViewById<View> (Android.Resource.Id.Content))));
var list = activity.FindViewById<ListView> (Id.listcontent);
for (var row = 0; row < (list.Adapter?.Count ?? 0); row++)
	Console.WriteLine (string.Join (" ", Texts (list.Adapter.GetView (row, null, list))));

if (choice.Length > 5) {
	list.PerformItemClick (null, choice [5], choice [5]);
	((AlertDialog) Dialog.Last).GetButton ((int) DialogButtonType.Positive).PerformClick ();
	foreach (var (key, value) in activity.ContentResolver.Query (CalendarContract.Events.ContentUri).Last ())
		Console.WriteLine (value is long ms && key.StartsWith ("dt") ? $"{key}: {ms} ({DateTimeOffset.FromUnixTimeMilliseconds (ms).LocalDateTime})" : $"{key}: {value}");
}

// The text of each visible TextView in the view, in layout order.
static IEnumerable<string> Texts (View view) => view.Visibility != ViewStates.Visible ? Enumerable.Empty<string> ()
	: view is TextView text ? new[] { text.Text }.Where (t => t.Length > 0)
	: view is ViewGroup group ? Enumerable.Range (0, group.ChildCount).SelectMany (i => Texts (group.GetChildAt (i)))
	: Enumerable.Empty<string> ();

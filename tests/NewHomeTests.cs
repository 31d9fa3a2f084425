using System;
using System.Collections.Generic;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Xunit;
using Id = ProjectJigoku.Resource.Id;

namespace ProjectJigoku.Tests {
	// Starts the timetable stand-in on a loopback port and points the proxy setting at it.
	public sealed class Timetable : IDisposable {
		readonly Process server;

		public Timetable () {
			// Port 0 lets the system pick a free loopback port, and the listener is stopped at
			// once so the server process can bind it.
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			var port = ((IPEndPoint) listener.LocalEndpoint).Port;
			var url = $"http://127.0.0.1:{port}";
			listener.Stop ();
			server = Process.Start (new ProcessStartInfo ("dotnet", $"timetable.dll --urls {url} --Logging:LogLevel:Default=Warning") { WorkingDirectory = AppContext.BaseDirectory });
			Environment.SetEnvironmentVariable ("http_proxy", url);
			// Tries every 100 ms until the server accepts a connection; once 300 tries, about 30
			// s, have failed, the filter no longer matches and the SocketException fails the
			// fixture.
			for (var tries = 0; ; tries++) {
				try {
					new TcpClient ("127.0.0.1", port).Dispose ();
					return;
				} catch (SocketException) when (tries < 300) {
					Thread.Sleep (100);
				}
			}
		}

		public void Dispose () => server.Kill ();
	}

	// One class, so that the tests, which share netclass's static lists, run one at a time.
	public class NewHomeTests : IClassFixture<Timetable> {
		// Creates the activity with this thread as the main thread, opens the form, sets the spinners and searches.
		static NewHomeAct Search (params int [] choice) {
			// Continuations posted by the app's async work are queued on MainLooper and run only
			// inside Loop, on this thread.
			Looper.PrepareMainLooper ();
			var activity = new NewHomeAct ();
			activity.PerformCreate (null);
			activity.FindViewById<View> (Id.display).PerformClick ();
			// The choices are spinner positions in this order; for example 0, 0, 44, 2, 0 means
			// school day, stop 0 to stop 44, the third hour (7時) and by departure.
			var spinners = new [] { Id.schoolday, Id.placefrom, Id.placeto, Id.whattime, Id.departarrive };
			for (var i = 0; i < spinners.Length; i++)
				activity.FindViewById<Spinner> (spinners [i]).SetSelection (choice [i]);
			activity.FindViewById<Button> (Id.searchButton).PerformClick ();
			// Loop also returns on timeout, and then the assertion fails.
			Assert.True (Looper.MainLooper.Loop (() => Dialog.Last is not ProgressDialog { IsShowing: true }, TimeSpan.FromSeconds (30)));
			return activity;
		}

		// The header's visible labels.
		static string Header (Activity activity) {
			var display = activity.FindViewById<ViewGroup> (Id.display);
			// Hidden children drop out while visible empty ones leave empty fields, as in
			// |入力で検索|||? with five labels showing.
			return string.Join ("|", Enumerable.Range (0, display.ChildCount).Select (display.GetChildAt).Where (view => view.Visibility == ViewStates.Visible).Select (view => ((TextView) view).Text));
		}

		static string [] Row (ListView list, int position) {
			var row = (ViewGroup) list.Adapter.GetView (position, null, list);
			return Enumerable.Range (0, row.ChildCount).Select (i => ((TextView) row.GetChildAt (i)).Text).ToArray ();
		}

		[Fact]
		public void LaunchOpensTheHeaderWithTheFormHidden () {
			var activity = (Activity) Activator.CreateInstance (typeof (Id).Assembly.GetTypes ().Single (type => type.GetCustomAttribute<ActivityAttribute> ()?.MainLauncher == true));
			activity.PerformCreate (null);
			Assert.Equal ("|入力で検索|||?", Header (activity));
			Assert.Equal (ViewStates.Gone, activity.FindViewById<View> (Id.selector).Visibility);
			var stops = (ArrayAdapter) activity.FindViewById<Spinner> (Id.placefrom).Adapter;
			Assert.Equal (45, stops.Count);
			Assert.Equal ("森交差点", stops [42]);
		}

		[Fact]
		public void SearchListsTheTripsAndShowsTheSearchInTheHeader () {
			var activity = Search (0, 0, 44, 2, 0);
			Assert.Equal ("別府駅前|から|立命館アジア太平洋大学|まで|7時~|から出発|登", Header (activity));
			Assert.Equal (ViewStates.Gone, activity.FindViewById<View> (Id.selector).Visibility);
			var list = activity.FindViewById<ListView> (Id.listcontent);
			Assert.Equal (10, list.Adapter.Count);
			Assert.Equal (new [] { "12", "7:10", "8:16" }, Row (list, 0));
			Assert.Equal (new [] { "12", "10:10", "11:16" }, Row (list, 9));

			// Without network the search ends in the error toast, and the header keeps its empty labels.
			var proxy = WebRequest.DefaultWebProxy;
			// A listener opened and closed at once leaves a port with nothing listening, so every
			// request through this proxy fails to connect.
			var closed = new TcpListener (IPAddress.Loopback, 0);
			closed.Start ();
			WebRequest.DefaultWebProxy = new WebProxy ($"http://127.0.0.1:{((IPEndPoint) closed.LocalEndpoint).Port}");
			closed.Stop ();
			var before = Toast.Last;
			try {
				activity = Search (0, 0, 44, 2, 0);
			} finally {
				WebRequest.DefaultWebProxy = proxy;
			}
			Assert.NotSame (before, Toast.Last);
			Assert.Equal ("エラー", Toast.Last.Text);
			Assert.Equal ("|入力で検索|||?", Header (activity));
		}

		[Fact]
		public void SameStopsGiveTheErrorToastAndNoRows () {
			var activity = Search (0, 5, 5, 2, 0);
			Assert.Equal ("エラー", Toast.Last.Text);
			Assert.Null (activity.FindViewById<ListView> (Id.listcontent).Adapter);
		}

		[Fact]
		public void HeaderTapShowsTheFormAndClearsTheLastSearch () {
			var activity = Search (0, 44, 0, 17, 1);
			Assert.Equal ("立命館アジア太平洋大学|から|別府駅前|まで|22時~|に到着|登", Header (activity));
			// netclass still holds the last search's rows here, and the header tap must empty
			// them.
			Assert.NotEmpty (new netclass ().returnFF ());
			activity.FindViewById<View> (Id.display).PerformClick ();
			Assert.Equal (ViewStates.Visible, activity.FindViewById<View> (Id.selector).Visibility);
			Assert.Equal ("|入力で検索|||?", Header (activity));
			Assert.Empty (new netclass ().returnFF ());
			Assert.Equal (0, activity.FindViewById<ListView> (Id.listcontent).Adapter?.Count ?? 0);
		}

		[Fact]
		public void RowTapBooksTheTripTodayOrTomorrow () {
			// In the stub this is the store's own list for the uri, so its Count follows inserts
			// made through the activity.
			var calendar = new ContentResolver ().Query (CalendarContract.Events.ContentUri);
			// The first trips from 5時 and from 22時 leave at 6:30 and 22:10: at most times of day one is past.
			foreach (var hour in new [] { 0, 17 }) {
				var list = Search (0, 0, 44, hour, 0).FindViewById<ListView> (Id.listcontent);
				var departure = Convert.ToDateTime (Row (list, 0) [1] + ":00");
				var shown = new StringWriter ();
				// AlertDialog.Show prints its message to Console, captured here; 66 minutes is the
				// trip from 7:10 to 8:16 and from 22:10 to 23:16.
				Console.SetOut (shown);
				list.PerformItemClick (null, 0, 0);
				Assert.Contains ("通勤時間: 66分", shown.ToString ());
				var booked = calendar.Count;
				((AlertDialog) Dialog.Last).GetButton ((int) DialogButtonType.Negative).PerformClick ();
				Assert.Equal (booked, calendar.Count);
				list.PerformItemClick (null, 0, 0);
				((AlertDialog) Dialog.Last).GetButton ((int) DialogButtonType.Positive).PerformClick ();
				Assert.Equal (booked + 1, calendar.Count);
				// The booking is expected on tomorrow's date once today's departure has passed,
				// and on today's otherwise.
				IgetTime day = departure < DateTime.Now ? new getTimeTomorrowClass () : new getTimeClass ();
				Assert.Equal (day.GetDateTimeMS (departure), calendar [^1] ["dtstart"]);
				Assert.Equal (day.GetDateTimeMS (departure.AddMinutes (66)), calendar [^1] ["dtend"]);
			}
		}

		[Fact]
		public void PlaceNamerMapsPositionsToFormValues () {
			var place = new placeNamer ();
			Assert.Equal ("46_森交差点", place.apu_dep_arv (42));
			// Hour positions 0 to 19 give the hours 5 to 24 as text.
			Assert.Equal (Enumerable.Range (5, 20).Select (hour => hour.ToString ()), Enumerable.Range (0, 20).Select (place.apu_time));
			Assert.Equal ("w", place.dow (0));
			Assert.Equal ("a", place.apu_dist (0));
			Assert.Throws<KeyNotFoundException> (() => place.apu_dep_arv (45));
		}

		[Fact]
		public void GarbageTagTrimmerTurnsTheTagsIntoSeparators () {
			var page = "Top<hr color=#CCCCCC>\n<font color=#FF0000>A12</font>&nbsp;7:45&nbsp;8:10<br>\n<hr color=#CCCCCC>End&nbsp;&nbsp;";
			// In the expected value each hr line becomes $, the font tags drop, &nbsp; within a
			// row becomes -, the br ending a row becomes ?, and the trailing &nbsp; pair is gone.
			Assert.Equal ("Top$A12-7:45-8:10?$End", new netclass ().garbageTagTrimmer (page));
		}

		[Fact]
		public void ReturnFFKeepsOnlyTheRouteDigits () {
			var net = new netclass ();
			net.deleter ();
			net.finalform ().Add (new busprop { BusLine = "A12", fromWhen = "7:45", toWhen = "8:10" });
			Assert.Equal (Tuple.Create ("12", "7:45", "8:10"), Assert.Single (net.returnFF ()));
			net.deleter ();
		}

		[Fact]
		public void GetRawDataLabelsAHolidaySearch () {
			var net = new netclass ();
			net.deleter ();
			net.getRawData ("h", "2_別府駅前", "45_立命館アジア太平洋大学", "7", "a");
			Assert.Equal (new [] { "別府駅前", "立命館アジア太平洋大学", "休" }, net.returnBD ());
			Assert.Equal (Tuple.Create ("10", "7:00", "8:06"), net.returnFF () [0]);
			net.deleter ();
			net.returnBD ().Clear ();
		}

		[Fact]
		public void GetTimeGivesMillisecondsSinceTheEpochAndTomorrowOneDayLater () {
			// DateTimeOffset reads an Unspecified time as local, so the epoch expressed in local
			// time gives 0, and one day later gives 86,400,000 ms.
			var epoch = DateTime.SpecifyKind (DateTime.UnixEpoch.ToLocalTime (), DateTimeKind.Unspecified);
			Assert.Equal (0L, new getTimeClass ().GetDateTimeMS (epoch));
			Assert.Equal (86400000L, new getTimeTomorrowClass ().GetDateTimeMS (epoch));
		}
	}
}

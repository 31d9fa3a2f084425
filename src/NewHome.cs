/*
 * Runs the main screen, where spinners pick a day type, a start stop, an end stop, an hour and a
 * depart-or-arrive option. SearchingClick turns the spinner positions into form codes through
 * placeNamer, runs netclass.getRawData on a background task, then shows the rows through Adapter
 * and fills the header labels through textOperator. Tapping the header runs showForm, which clears
 * the results and reopens the form. Tapping a row shows a confirm dialog and, on confirm, inserts
 * a calendar event through addToday or addTomorrow. State passes between these handlers through
 * netclass's static lists and through fields that OnListItemClick sets before either add method
 * reads them.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using Android.Provider;

namespace ProjectJigoku
{
	/// <summary>
	/// One timetable row as getRawData parses it: route text plus the two times, all kept as raw
	/// strings.
	/// </summary>
	class busprop{
		public string BusLine { get; set;}
		public string fromWhen { get; set;}
		public string toWhen { get; set;}
	}
	class stop{
		public List<busprop> busList { get; set;}
		public string busName { get; set;}
		public string busLine { get; set;}
		public bool updownBus { get; set;}
	}

	/// <summary>
	/// Maps spinner positions to the codes posted to the timetable form. Each method rebuilds its
	/// dictionary on every call and throws KeyNotFoundException for a position it has no key for.
	/// </summary>
	class placeNamer{
		/// <summary>
		/// Position 0 gives "w" and position 1 gives "h"; getRawData labels only "w" with 登, every
		/// other code with 休.
		/// </summary>
		public string dow (int input){
			Dictionary<int,string> dow = new Dictionary<int, string>();
			dow.Add(0,"w");
			dow.Add(1,"h");
			return dow [input];
		}

		/// <summary>
		/// Keys 0 to 44 follow the placeName array that both stop spinners use. Each value is a
		/// number, an underscore and a stop name, and getRawData strips the digits, hyphens and
		/// underscore for display. For example, position 0 gives 2_別府駅前, shown as 別府駅前. The number
		/// prefixes do not run in key order at every key (key 42 holds 46), so a code has to be
		/// looked up here rather than computed from the position.
		/// </summary>
		public string apu_dep_arv (int input){
			Dictionary<int,string> apu_n = new Dictionary<int, string>();
			apu_n.Add(0,"2_別府駅前");
			apu_n.Add(1,"3_駅前本町");
			apu_n.Add(2,"4_銀座街入口");
			apu_n.Add(3,"5_別府北浜");
			apu_n.Add(4,"6_別府タワー前");
			apu_n.Add(5,"7_的ヶ浜公園前");
			apu_n.Add(6,"8_京町");
			apu_n.Add(7,"9_餅ヶ浜");
			apu_n.Add(8,"10_別府警察署前");
			apu_n.Add(9,"11_別府交通センター");
			apu_n.Add(10,"12_第三埠頭入口");
			apu_n.Add(11,"13_南須賀入口");
			apu_n.Add(12,"14_富士見三丁目");
			apu_n.Add(13,"15_富士見四丁目");
			apu_n.Add(14,"16_富士見六丁目");
			apu_n.Add(15,"17_幸通り");
			apu_n.Add(16,"18_石垣幸橋");
			apu_n.Add(17,"19_南石垣");
			apu_n.Add(18,"20_宝泉寺");
			apu_n.Add(19,"21_吉弘温泉前");
			apu_n.Add(20,"22_吉弘神社前");
			apu_n.Add(21,"23_石垣八丁目");
			apu_n.Add(22,"24_石垣九丁目");
			apu_n.Add(23,"25_大藪");
			apu_n.Add(24,"26_娘田");
			apu_n.Add(25,"27_汐見町");
			apu_n.Add(26,"28_春木川");
			apu_n.Add(27,"29_深町");
			apu_n.Add(28,"30_六勝園・別府海浜砂湯前");
			apu_n.Add(29,"31_聖人ヶ浜公園前");
			apu_n.Add(30,"32_やすらぎ前");
			apu_n.Add(31,"33_照波園");
			apu_n.Add(32,"34_弁天前");
			apu_n.Add(33,"35_亀川亀陽泉前");
			apu_n.Add(34,"36_亀川新川");
			apu_n.Add(35,"37_亀川駅");
			apu_n.Add(36,"38_古市入江橋");
			apu_n.Add(37,"39_古市");
			apu_n.Add(38,"40_関の江海水浴場前");
			apu_n.Add(39,"41_北新田APU入口");
			apu_n.Add(40,"42_小坂入口");
			apu_n.Add(41,"43_森入口");
			apu_n.Add(42,"46_森交差点");
			apu_n.Add(43,"44_ＡＰハウス前");
			apu_n.Add(44,"45_立命館アジア太平洋大学");
			return apu_n [input];
		}

		/// <summary>
		/// Position p gives hour p + 5 as text, from "5" at position 0 to "24" at position 19;
		/// textOperator shows it as the start hour.
		/// </summary>
		public string apu_time (int input){
			Dictionary<int,string> apu_time = new Dictionary<int, string>();
			apu_time.Add(0,"5");
			apu_time.Add(1,"6");
			apu_time.Add(2,"7");
			apu_time.Add(3,"8");
			apu_time.Add(4,"9");
			apu_time.Add(5,"10");
			apu_time.Add(6,"11");
			apu_time.Add(7,"12");
			apu_time.Add(8,"13");
			apu_time.Add(9,"14");
			apu_time.Add(10,"15");
			apu_time.Add(11,"16");
			apu_time.Add(12,"17");
			apu_time.Add(13,"18");
			apu_time.Add(14,"19");
			apu_time.Add(15,"20");
			apu_time.Add(16,"21");
			apu_time.Add(17,"22");
			apu_time.Add(18,"23");
			apu_time.Add(19,"24");
			return apu_time [input];
		}

		/// <summary>
		/// Position 0 gives "a", which textOperator labels から出発; any other code gets に到着.
		/// </summary>
		public string apu_dist (int input){
			Dictionary<int,string> apu_dist = new Dictionary<int, string>();
			apu_dist.Add(0,"a");
			apu_dist.Add(1,"b");
			return apu_dist [input];
		}
	}

	[Activity(Label = "BusPlanner Beppu", Theme="@android:style/Theme.Holo.Light", MainLauncher = true)]
	public class NewHomeAct : Activity{

		Spinner schooldaySpin;
		Spinner placefromSpin;
		Spinner placetoSpin;
		Spinner whattimeSpin;
		Spinner departSpin;
		Button search;
		ListView listBus;

		TextView textfrom;
		TextView textto;
		TextView texttime;
		TextView texttimetype;
		TextView textdaytype;
		TextView karaT;
		TextView madeT;

		LinearLayout title;
		LinearLayout selector;
		LinearLayout content;

		/// <summary>
		/// Set by OnListItemClick and read by addToday or addTomorrow when the dialog button is
		/// pressed, so they always describe the last clicked row.
		/// </summary>
		DateTime fromTime;
		DateTime toTime;
		TimeSpan travelTime;
		string derivePfrom;
		string derivePto;
		string route;

		/// <summary>
		/// Form codes of the last accepted search, set before the download task starts;
		/// textOperator reads timeSelector and optionSelector.
		/// </summary>
		string dayType;
		string fromPlace;
		string toPlace;
		string timeSelector;
		string optionSelector;

		/// <summary>
		/// Shown while a search runs and dismissed by the last continuation in SearchingClick.
		/// </summary>
		ProgressDialog progress;

		protected override void OnCreate (Bundle bundle){
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.NewHome);

			karaT = FindViewById <TextView>(Resource.Id.karatext);
			madeT = FindViewById <TextView>(Resource.Id.madetext);

			// The result labels stay hidden until textOperator shows them after a search.
			karaT.Visibility = ViewStates.Gone;
			madeT.Visibility = ViewStates.Gone;

			listBus = FindViewById <ListView> (Resource.Id.listcontent);
			listBus.ItemClick += OnListItemClick;

			textfrom = FindViewById <TextView> (Resource.Id.placestart);
			textto = FindViewById <TextView> (Resource.Id.placeend);
			texttime = FindViewById<TextView> (Resource.Id.timetext);
			texttimetype = FindViewById <TextView> (Resource.Id.timetypetext);
			textdaytype = FindViewById <TextView> (Resource.Id.daytypetext);

			title = FindViewById<LinearLayout> (Resource.Id.display);
			selector = FindViewById<LinearLayout> (Resource.Id.selector);
			content = FindViewById<LinearLayout> (Resource.Id.list);

			// The form starts hidden; tapping the title bar runs showForm to reveal it.
			selector.Visibility = ViewStates.Gone;
			title.Click += showForm;

			schooldaySpin = FindViewById <Spinner> (Resource.Id.schoolday);
			placefromSpin = FindViewById <Spinner> (Resource.Id.placefrom);
			placetoSpin = FindViewById <Spinner> (Resource.Id.placeto);
			whattimeSpin = FindViewById <Spinner> (Resource.Id.whattime);
			departSpin = FindViewById <Spinner> (Resource.Id.departarrive);
			search = FindViewById <Button> (Resource.Id.searchButton);
			search.Click += SearchingClick;


			// Only spinner positions are used later, and they are passed to placeNamer, so each
			// array's item order must match the keys of the matching placeNamer method.
			var schooldayAdapter = ArrayAdapter.CreateFromResource (this, Resource.Array.schoolNo, Android.Resource.Layout.SimpleSpinnerItem);
			schooldayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			schooldaySpin.Adapter = schooldayAdapter;

			var placeFromAdapter = ArrayAdapter.CreateFromResource (this, Resource.Array.placeName, Android.Resource.Layout.SimpleSpinnerItem);
			placeFromAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			placefromSpin.Adapter = placeFromAdapter;

			// Both stop spinners use the same array, so equal positions mean the same stop, which
			// SearchingClick rejects.
			var placeToAdapter = ArrayAdapter.CreateFromResource (this, Resource.Array.placeName, Android.Resource.Layout.SimpleSpinnerItem);
			placeToAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			placetoSpin.Adapter = placeToAdapter;

			var timeAdapter = ArrayAdapter.CreateFromResource (this, Resource.Array.timeSec, Android.Resource.Layout.SimpleSpinnerItem);
			timeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			whattimeSpin.Adapter = timeAdapter;

			var departAdapter = ArrayAdapter.CreateFromResource (this, Resource.Array.arvDep, Android.Resource.Layout.SimpleSpinnerItem);
			departAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			departSpin.Adapter = departAdapter;
		}

		/// <summary>
		/// netclass keeps its lists static, so a fresh instance sees the last search's rows.
		/// Clearing them and detaching the adapter empties the list before the form reappears, and
		/// getRawData, which only appends, then starts the next search from no rows.
		/// </summary>
		void showForm(object sender, EventArgs e){
			netclass netclass = new netclass();
			if(netclass.returnFF().Count != 0){
				netclass.deleter();
				listBus.Adapter = null;
			}
			// Header labels go back to their prompt text, and the result labels hide until the
			// next search.
			selector.Visibility = ViewStates.Visible;
			textto.Text = "入力で検索";
			textdaytype.Text = "?";
			textfrom.Text = string.Empty;
			texttime.Text = string.Empty;
			texttimetype.Text = string.Empty;
			madeT.Visibility = ViewStates.Gone;
			karaT.Visibility = ViewStates.Gone;
		}	

		/// <summary>
		/// Must run after getRawData has appended the three header values to basicData: index 0 is
		/// the start stop, 1 the end stop, 2 the day label. Clearing basicData at the end keeps the
		/// next search's values at indexes 0 to 2.
		/// </summary>
		void textOperator(){
			netclass netclass = new netclass ();
			textfrom.Text = netclass.returnBD()[0];
			textto.Text = netclass.returnBD()[1];
			// For example, timeSelector "7" shows as 7時~.
			texttime.Text = string.Format("{0}時~", timeSelector);
			string timeType = string.Empty;
			if (optionSelector == "a"){
				timeType = "から出発";
			}else{
				timeType = "に到着";		
			}
			texttimetype.Text = timeType;
			textdaytype.Text = netclass.returnBD()[2];
			netclass.returnBD().Clear();
			selector.Visibility = ViewStates.Gone;
			madeT.Visibility = ViewStates.Visible;
			karaT.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// returnFF rebuilds the rows from the static finalFormation, so e.Position matches the row
		/// on screen only while no showForm or search has changed that list since the adapter was
		/// built.
		/// </summary>
		protected void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e){
			DateTime currentTime = DateTime.Now;
			netclass obj = new netclass();
			var row = obj.returnFF()[e.Position];
			// Appending ":00" turns a time such as "7:15" into "7:15:00", which Convert.ToDateTime
			// reads as that time today; with an arrival of "7:40", travelTime is 25 minutes. Text
			// that does not parse throws FormatException.
			this.fromTime = Convert.ToDateTime(string.Format("{0}:00",row.Item2));
			this.toTime = Convert.ToDateTime(string.Format("{0}:00",row.Item3));
			this.travelTime = toTime - fromTime;

			// Stop names come from the header labels that textOperator filled, not from the
			// spinners, whose selection may have changed since the search.
			derivePfrom = textfrom.Text;
			derivePto = textto.Text;
			route = row.Item1;
			// A departure already past today is offered for tomorrow through addTomorrow; otherwise
			// addToday books it for today.
			if (fromTime < currentTime){
				string message = string.Format("ルート: {0} \n出発地: {1} \n出発時間: {2} \n到着地: {3} \n到着時間: {4} \n通勤時間: {5}分 \n明日に要約しますのでよろしいですか？", row.Item1, derivePfrom , fromTime.ToShortTimeString(), derivePto , toTime.ToShortTimeString(), travelTime.TotalMinutes);

				var alert = new AlertDialog.Builder(this).Create();
				alert.SetTitle("Alert Information");
				alert.SetMessage(message);
				alert.SetButton("設定", addTomorrow);
				// Cancel only closes the dialog; the fields set above stay until the next row
				// click.
				alert.SetButton2("キャンセル",(s,ev)=>{return;});
				alert.Show();
			}else{
				string message = string.Format("ルート: {0} \n出発地: {1} \n出発時間: {2} \n到着地: {3} \n到着時間: {4} \n通勤時間: {5}分 \nよろしいですか？", row.Item1, derivePfrom , fromTime.ToShortTimeString(), derivePto , toTime.ToShortTimeString(), travelTime.TotalMinutes);

				var alert = new AlertDialog.Builder(this).Create();
				alert.SetTitle("Alert Information");
				alert.SetMessage(message);
				alert.SetButton("設定", addToday);
				alert.SetButton2("キャンセル",(s,ev)=>{return;});
				alert.Show();
			}
		}

		/// <summary>
		/// Same insert as addToday except that the event times come from getTimeTomorrowClass. It
		/// reads route, derivePfrom, derivePto, travelTime, fromTime and toTime, so OnListItemClick
		/// must have run first.
		/// </summary>
		public void addTomorrow(object sender, DialogClickEventArgs e){
			IgetTime eventTime = new getTimeTomorrowClass();
			ContentValues addedInfo = new Android.Content.ContentValues();
			// The event goes to the calendar whose id is 1, with start and end from GetDateTimeMS
			// and the Asia/Tokyo time zone.
			addedInfo.Put ("calendar_id", 1);
			addedInfo.Put ("title", string.Format("ルート{0} | {1}から{2}まで", route, derivePfrom, derivePto));
			addedInfo.Put ("description", string.Format("通勤時間: {0}分", travelTime.TotalMinutes));
			addedInfo.Put ("dtstart", eventTime.GetDateTimeMS(fromTime));
			addedInfo.Put ("dtend", eventTime.GetDateTimeMS(toTime));
			addedInfo.Put ("eventTimezone", "Asia/Tokyo");
			this.ContentResolver.Insert (Android.Provider.CalendarContract.Events.ContentUri, addedInfo);
			Toast.MakeText(this, "カレンダーに追加しました。", ToastLength.Short).Show();
		}
	
		/// <summary>
		/// Differs from addTomorrow only in using getTimeClass for the start and end values; it
		/// depends on the same fields.
		/// </summary>
		public void addToday(object sender, DialogClickEventArgs e){
			IgetTime eventTime = new getTimeClass();
			ContentValues addedInfo = new Android.Content.ContentValues();
			addedInfo.Put ("calendar_id", 1);
			addedInfo.Put ("title", string.Format("ルート{0} | {1}から{2}まで", route, derivePfrom, derivePto));
			addedInfo.Put ("description", string.Format("通勤時間: {0}分", travelTime.TotalMinutes));
			addedInfo.Put ("dtstart", eventTime.GetDateTimeMS(fromTime));
			addedInfo.Put ("dtend", eventTime.GetDateTimeMS(toTime));
			addedInfo.Put ("eventTimezone", "Asia/Tokyo");
			this.ContentResolver.Insert (Android.Provider.CalendarContract.Events.ContentUri, addedInfo);
			Toast.MakeText(this, "カレンダーに追加しました。", ToastLength.Short).Show();
		}

		/// <summary>
		/// Equal start and end positions are rejected before any lookup or download. getRawData
		/// appends to finalFormation, so rows from an earlier search stay unless showForm or a
		/// failed search has cleared them.
		/// </summary>
		void SearchingClick(object sender, EventArgs e){
			netclass worker = new netclass ();
			placeNamer place = new placeNamer ();
			if (placefromSpin.SelectedItemPosition == placetoSpin.SelectedItemPosition) {
				Toast.MakeText (this, "エラー", ToastLength.Short).Show ();
				return;
			}
			// Each spinner position becomes a form code; see the matching placeNamer method for
			// the mapping.
			dayType = place.dow (schooldaySpin.SelectedItemPosition);
			fromPlace = place.apu_dep_arv (placefromSpin.SelectedItemPosition);
			toPlace = place.apu_dep_arv (placetoSpin.SelectedItemPosition);
			timeSelector = place.apu_time (whattimeSpin.SelectedItemPosition);
			optionSelector = place.apu_dist (departSpin.SelectedItemPosition);

			// The download runs on a worker thread, and the adapter and labels are set in a
			// continuation on the UI context; a failed download drops what it left and shows the
			// error toast. The dialog is dismissed in a second continuation, which runs even if the
			// first one faults, so the dialog always closes.
			progress = ProgressDialog.Show (this, "お待ちください", "読み込み中", true);
			// The task body touches no views, only netclass's static lists. Any network or parse
			// exception, such as a row with too few fields, faults the task.
			Task.Factory.StartNew(() => {worker.getRawData(dayType, fromPlace, toPlace, timeSelector, optionSelector);
			}).ContinueWith(t =>{if (t.IsFaulted){
					worker.deleter();
					worker.returnBD().Clear();
					Toast.MakeText (this, "エラー", ToastLength.Short).Show ();
					return;
				}
				// returnFF builds a new list, so the adapter holds a snapshot of this search's
				// rows.
				listBus.Adapter = new Adapter(this, worker.returnFF()); 
				textOperator();
			}, TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith(t=> {
				if (progress != null){progress.Dismiss();};
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}
}

using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace ProjectJigoku{
	/// <summary>
	/// Shows each (route, departure, arrival) tuple as a ListItem row. It keeps the list it is
	/// given rather than a copy.
	/// </summary>
	public class Adapter : BaseAdapter<Tuple<string,string,string>> {
		protected Activity context = null;
		protected IList<Tuple<string,string,string>> news = new List<Tuple<string,string,string>> ();
		public Adapter  (Activity context, IList<Tuple<string,string,string>> news) : base(){
			this.context = context;
			this.news = news;
		}
		public override Tuple<string,string,string> this[int position] {
			get { return news [position]; }
		}
		public override long GetItemId (int position){
			return position;
		}
		public override int Count {
			get {return news.Count;}
		}
		public override View GetView(int position, View convertView, ViewGroup parent){
			var item = news [position];
			// Reuses a recycled row when one is offered. The layout root must be a LinearLayout,
			// or the cast yields null.
			var view = (convertView ?? context.LayoutInflater.Inflate (Resource.Layout.ListItem, parent, false)) as LinearLayout;
			var snew1 = view.FindViewById<TextView> (Resource.Id.routeText);
			var snew2 = view.FindViewById<TextView> (Resource.Id.fromText);
			var snew3 = view.FindViewById<TextView> (Resource.Id.toText);
			snew1.SetText (news [position].Item1, TextView.BufferType.Normal);
			snew2.SetText (news [position].Item2, TextView.BufferType.Normal);
			snew3.SetText (news [position].Item3, TextView.BufferType.Normal);
			return view;
		}
	}
}

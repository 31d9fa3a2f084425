/*
 * Feeds a ListView with one row per three-string tuple: Item1, Item2 and Item3 go to the
 * routeText, fromText and toText views of a ListItem layout. NewHomeAct builds it from
 * netclass.returnFF after each search.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace ProjectJigoku{
	public class Adapter : BaseAdapter<Tuple<string,string,string>> {
		protected Activity context = null;
		protected IList<Tuple<string,string,string>> items = new List<Tuple<string,string,string>> ();
		/// <summary>
		/// Keeps the caller's list itself, not a copy, so Count and rows follow that list. The
		/// initializer's empty list is replaced here.
		/// </summary>
		public Adapter  (Activity context, IList<Tuple<string,string,string>> items) : base(){
			this.context = context;
			this.items = items;
		}
		public override Tuple<string,string,string> this[int position] {
			get { return items [position]; }
		}
		/// <summary>
		/// Ids are only positions, so they change whenever a new list is set.
		/// </summary>
		public override long GetItemId (int position){
			return position;
		}
		public override int Count {
			get {return items.Count;}
		}
		public override View GetView(int position, View convertView, ViewGroup parent){
			var item = items [position];
			// Reuses a recycled row when one is offered.
			var view = convertView ?? context.LayoutInflater.Inflate (Resource.Layout.ListItem, parent, false);
			var routeText = view.FindViewById<TextView> (Resource.Id.routeText);
			var fromText = view.FindViewById<TextView> (Resource.Id.fromText);
			var toText = view.FindViewById<TextView> (Resource.Id.toText);
			routeText.SetText (item.Item1, TextView.BufferType.Normal);
			fromText.SetText (item.Item2, TextView.BufferType.Normal);
			toText.SetText (item.Item3, TextView.BufferType.Normal);
			return view;
		}
	}
}

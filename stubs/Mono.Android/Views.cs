// Stand-in for the Android framework (Android.Views): only what the app and its host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Widget;

namespace Android.Views {
	public enum ViewStates { Visible = 0, Gone = 8 }

	public class View {
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }

		public event EventHandler Click;

		public bool PerformClick () {
			Click?.Invoke (this, EventArgs.Empty);
			return Click != null;
		}

		public T FindViewById<T> (int id) where T : View => Find (id) as T;

		internal virtual View Find (int id) => Id == id ? this : null;
	}

	public class ViewGroup : View {
		readonly List<View> children = new List<View> ();

		public int ChildCount => children.Count;

		public View GetChildAt (int index) => children [index];

		public void AddView (View child) => children.Add (child);

		internal override View Find (int id) => base.Find (id) ?? children.Select (child => child.Find (id)).FirstOrDefault (view => view != null);
	}

	public class LayoutInflater {
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		readonly Context context;

		public LayoutInflater (Context context) { this.context = context; }

		// A new view tree from the layout file, one view for each element.
		public View Inflate (int resource, ViewGroup root, bool attachToRoot) {
			var resources = context.Resources;
			var view = Build (resources, resources.GetLayout (resource));
			if (root == null || !attachToRoot)
				return view;
			root.AddView (view);
			return root;
		}

		/// <summary>
		/// This stub reads only android:id and android:text from each element, while Android's
		/// inflater applies the other attributes too, such as android:visibility, so here every
		/// view starts Visible.
		/// </summary>
		View Build (Resources resources, XElement element) {
			var view = (View) Activator.CreateInstance (typeof (View).Assembly.GetType ("Android.Widget." + element.Name.LocalName, true));
			var id = (string) element.Attribute (android + "id");
			if (id != null)
				view.Id = resources.Id (id.Substring (id.IndexOf ('/') + 1));
			var text = (string) element.Attribute (android + "text");
			// Android's escapes in resource text, such as \? for a text that starts with ?.
			if (text != null)
				((TextView) view).Text = Regex.Replace (text, @"\\(.)", "$1");
			foreach (var child in element.Elements ())
				((ViewGroup) view).AddView (Build (resources, child));
			return view;
		}
	}
}

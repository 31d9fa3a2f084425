// Stand-in for the Android framework (Android.Content, Android.Net, Android.Provider): only what the app and its host call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Runtime;
using Uri = Android.Net.Uri;

namespace Android.Content {
	public class Context {
		public ContentResolver ContentResolver { get; } = new ContentResolver ();

		public Resources Resources => new Resources (GetType ().Assembly);
	}

	public class ContentValues : Dictionary<string, object> {
		public void Put (string key, object value) => this [key] = value;
	}

	/// <summary>
	/// Unlike Android's, which hands each call to the provider behind the uri, every
	/// ContentResolver in this stub shares one static in-memory list of rows per uri string, so a
	/// new one sees rows inserted through an activity.
	/// </summary>
	public class ContentResolver {
		// One store for the whole device: the rows of each uri.
		static readonly Dictionary<string, List<ContentValues>> rows = new Dictionary<string, List<ContentValues>> ();

		public Uri Insert (Uri url, ContentValues values) {
			var table = Table (url);
			table.Add (values);
			// The returned uri ends in the row count here, where Android's calendar provider
			// appends the new row's id.
			return Uri.Parse ($"{url}/{table.Count}");
		}

		public IReadOnlyList<ContentValues> Query (Uri uri) => Table (uri);

		static List<ContentValues> Table (Uri uri) {
			if (!rows.TryGetValue (uri.ToString (), out var table))
				rows [uri.ToString ()] = table = new List<ContentValues> ();
			return table;
		}
	}

	public enum DialogButtonType { Positive = -1, Negative = -2 }

	public class DialogClickEventArgs : EventArgs {
		public DialogClickEventArgs (int which) { Which = which; }

		public int Which { get; }
	}
}

namespace Android.Content.Res {
	// The app's resources: its Resource class, named by its assembly's ResourceDesignerAttribute, gives each id's
	// name, and the files under Resources/ beside the assembly hold them.
	public class Resources {
		readonly Type designer;
		readonly string folder;

		internal Resources (Assembly app) {
			designer = app.GetType (app.GetCustomAttribute<ResourceDesignerAttribute> ().FullName);
			folder = Path.Combine (Path.GetDirectoryName (app.Location), "Resources");
		}

		FieldInfo [] Fields (string kind) => designer.GetNestedType (kind).GetFields ();

		internal int Id (string name) => (int) Fields ("Id").Single (f => f.Name == name).GetRawConstantValue ();

		string Name (string kind, int id) => Fields (kind).Single (f => (int) f.GetRawConstantValue () == id).Name;

		public XElement GetLayout (int id) => XElement.Load (Path.Combine (folder, "layout", Name ("Layout", id) + ".axml"));

		public string [] GetStringArray (int id) {
			var name = Name ("Array", id);
			return Directory.GetFiles (Path.Combine (folder, "values"), "*.xml")
				.SelectMany (file => XElement.Load (file).Elements ("string-array"))
				.Single (array => (string) array.Attribute ("name") == name)
				.Elements ("item").Select (item => item.Value).ToArray ();
		}
	}
}

namespace Android.Net {
	public class Uri {
		readonly string text;

		Uri (string text) { this.text = text; }

		public static Uri Parse (string uriString) => new Uri (uriString);

		public override string ToString () => text;
	}
}

namespace Android.Provider {
	public static class CalendarContract {
		public static class Events {
			public static readonly Uri ContentUri = Uri.Parse ("content://com.android.calendar/events");
		}
	}
}

// Stand-in for the Android framework (Android.App, Android.OS, Android.Runtime): only what the app and its host call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App {
	[AttributeUsage (AttributeTargets.Class)]
	public class ActivityAttribute : Attribute {
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
	}

	public class Activity : Context {
		ViewGroup content;

		public LayoutInflater LayoutInflater => new LayoutInflater (this);

		// The host's entry, as Android's performCreate.
		public void PerformCreate (Bundle bundle) => OnCreate (bundle);

		protected virtual void OnCreate (Bundle bundle) { }

		public void SetContentView (int layoutResID) {
			content = new ViewGroup { Id = Android.Resource.Id.Content };
			LayoutInflater.Inflate (layoutResID, content, true);
		}

		public T FindViewById<T> (int id) where T : View => content.FindViewById<T> (id);
	}

	public class Dialog {
		// The dialog shown last, for the host to read and press.
		public static Dialog Last { get; private set; }

		public bool IsShowing { get; private set; }

		public virtual void Show () {
			IsShowing = true;
			Last = this;
		}

		public void Dismiss () => IsShowing = false;
	}

	public class AlertDialog : Dialog {
		string title, message;
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button> ();

		public class Builder {
			public Builder (Context context) { }

			public AlertDialog Create () => new AlertDialog ();
		}

		public void SetTitle (string title) => this.title = title;

		public void SetMessage (string message) => this.message = message;

		public void SetButton (string text, EventHandler<DialogClickEventArgs> handler) => SetButton ((int) DialogButtonType.Positive, text, handler);

		public void SetButton2 (string text, EventHandler<DialogClickEventArgs> handler) => SetButton ((int) DialogButtonType.Negative, text, handler);

		void SetButton (int which, string text, EventHandler<DialogClickEventArgs> handler) {
			var button = new Button { Text = text };
			button.Click += (sender, e) => {
				Dismiss ();
				handler (this, new DialogClickEventArgs (which));
			};
			buttons [which] = button;
		}

		public Button GetButton (int whichButton) => buttons [whichButton];

		public override void Show () {
			base.Show ();
			Console.WriteLine ($"[{title}] {message}" + string.Concat (buttons.Values.Select (b => $" [{b.Text}]")));
		}
	}

	public class ProgressDialog : AlertDialog {
		public static ProgressDialog Show (Context context, string title, string message, bool indeterminate) {
			var dialog = new ProgressDialog ();
			dialog.SetTitle (title);
			dialog.SetMessage (message);
			dialog.Show ();
			return dialog;
		}
	}
}

namespace Android.OS {
	public class Bundle { }

	// The main thread's queue: what is posted to it runs on the thread that runs Loop, as on Android's main looper.
	public sealed class Looper : SynchronizationContext {
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();

		public static Looper MainLooper { get; } = new Looper ();

		// Makes the calling thread the main thread.
		public static void PrepareMainLooper () => SetSynchronizationContext (MainLooper);

		public override void Post (SendOrPostCallback d, object state) => queue.Add (() => d (state));

		// Runs what is posted until done () holds or the limit is past; says whether done () holds.
		public bool Loop (Func<bool> done, TimeSpan limit) {
			var end = DateTime.UtcNow + limit;
			while (!done ()) {
				var left = end - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !queue.TryTake (out var work, left))
					return done ();
				work ();
			}
			return true;
		}
	}
}

namespace Android.Runtime {
	[AttributeUsage (AttributeTargets.Assembly)]
	public class ResourceDesignerAttribute : Attribute {
		public ResourceDesignerAttribute (string fullName) { FullName = fullName; }

		public string FullName { get; }
		public bool IsApplication { get; set; }
	}

	public static class ResourceIdManager {
		// The app's ids are its own constants: there are no library resources to renumber.
		public static void UpdateIdValues () { }
	}
}

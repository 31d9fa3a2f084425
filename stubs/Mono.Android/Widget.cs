// Stand-in for the Android framework (Android.Widget and Android.Resource): only what the app and its host call.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget {
	public class TextView : View {
		public enum BufferType { Normal }

		public string Text { get; set; } = string.Empty;

		public void SetText (string text, BufferType type) => Text = text;
	}

	public class Button : TextView { }

	public class LinearLayout : ViewGroup { }

	public class AdapterView : ViewGroup {
		public class ItemClickEventArgs : EventArgs {
			public ItemClickEventArgs (int position) { Position = position; }

			public int Position { get; }
		}

		public BaseAdapter Adapter { get; set; }
		public int SelectedItemPosition { get; private set; }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>
		/// This stub only records the position, while Android's Spinner also reports the change to
		/// its item-selected listener.
		/// </summary>
		public void SetSelection (int position) => SelectedItemPosition = position;

		public bool PerformItemClick (View view, int position, long id) {
			ItemClick?.Invoke (this, new ItemClickEventArgs (position));
			return ItemClick != null;
		}
	}

	public class Spinner : AdapterView { }

	public class ListView : AdapterView { }

	public abstract class BaseAdapter {
		public abstract int Count { get; }

		public abstract long GetItemId (int position);

		public abstract View GetView (int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter {
		public abstract T this [int position] { get; }
	}

	public class ArrayAdapter : BaseAdapter<string> {
		readonly string [] items;

		ArrayAdapter (string [] items) { this.items = items; }

		public static ArrayAdapter CreateFromResource (Context context, int textArrayResId, int textViewResId) => new ArrayAdapter (context.Resources.GetStringArray (textArrayResId));

		public void SetDropDownViewResource (int resource) { }

		public override string this [int position] => items [position];

		public override int Count => items.Length;

		public override long GetItemId (int position) => position;

		/// <summary>
		/// This stub ignores convertView and the item layout passed to CreateFromResource and
		/// returns a new bare TextView, while Android's ArrayAdapter inflates that layout.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent) => new TextView { Text = items [position] };
	}

	public enum ToastLength { Short, Long }

	public class Toast {
		// The toast shown last, for the host to read.
		public static Toast Last { get; private set; }

		public string Text { get; private set; }

		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast { Text = text };

		public void Show () {
			Last = this;
			Console.WriteLine ($"[toast] {Text}");
		}
	}
}

namespace Android {
	public sealed class Resource {
		public sealed class Id {
			public const int Content = 0x01020002;
		}

		public sealed class Layout {
			public const int SimpleSpinnerItem = 0x01090008;
			public const int SimpleSpinnerDropDownItem = 0x01090009;
		}
	}
}

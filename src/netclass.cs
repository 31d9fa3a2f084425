/*
 * Posts a timetable query form, flattens the returned markup into separator characters, and splits
 * it into rows of route, departure and arrival strings. Results live in static lists, so every
 * netclass instance the activity creates reads and clears the same data. getRawData fills
 * basicData with three header values and appends rows to finalFormation; returnFF turns those rows
 * into display tuples; deleter clears them. old_getRawData parses the same way but writes
 * formatted strings into dataListing instead of filling finalFormation.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace ProjectJigoku
{
	internal class netclass{
		/// <summary>
		/// Static, so the data outlives the short-lived instances NewHomeAct creates. returnDL,
		/// returnBD and finalform hand out the lists themselves, so a caller's Clear or Add changes
		/// the shared state.
		/// </summary>
		static List<string> dataListing = new List<string> ();
		static List<string> basicData = new List<string> ();
		static List<busprop> finalFormation = new List<busprop> ();

		public List<string> returnDL(){
			return dataListing;
		}

		public List<string> returnBD(){
			return basicData;
		}

		/// <summary>
		/// Builds a new list on each call. Non-digits are stripped from the route and the rest
		/// parsed, so "A012" becomes "12". A route with no digits leaves an empty string, and
		/// Convert.ToInt32 then throws FormatException.
		/// </summary>
		public List<Tuple<string,string,string>> returnFF(){
			List<Tuple<string,string,string>> rows = new List<Tuple<string, string, string>> ();
			foreach (busprop item in finalFormation){
				int routeNumber = Convert.ToInt32(Regex.Replace(item.BusLine, @"[^0-9]", string.Empty));
				rows.Add (new Tuple<string, string, string>(routeNumber.ToString(), item.fromWhen, item.toWhen));
			}
			return rows;
		}

		public void deleter(){
			finalFormation.Clear ();
		}

		public List<busprop> finalform(){
			return finalFormation;
		}

		/// <summary>
		/// Turns markup into separators: &amp;nbsp; becomes "-" between fields, &lt;br&gt; becomes
		/// "?" between rows, and the grey &lt;hr&gt; becomes "$" between sections. The "--" removal
		/// runs after the &amp;nbsp; step, so two adjacent &amp;nbsp; vanish while a single one
		/// survives. For example, "X1&amp;nbsp;7:15&amp;nbsp;7:40&lt;br&gt;" becomes
		/// "X1-7:15-7:40?".
		/// </summary>
		public string garbageTagTrimmer(string source){
			string flattened = Regex.Replace(source, "\n", string.Empty);
			flattened = Regex.Replace(flattened, "&nbsp;", "-");

			flattened = Regex.Replace(flattened, "<font color=#FF0000>", string.Empty);
			flattened = Regex.Replace(flattened, "<font color=#FF00FF>", string.Empty);
			flattened = Regex.Replace(flattened, "<font color=#00FF00>\u0091", string.Empty);
			flattened = Regex.Replace(flattened, "<font color=#FF7F50>", string.Empty);
			flattened = Regex.Replace(flattened, "<font color=#0000FF>", string.Empty);
			flattened = Regex.Replace(flattened, "--", string.Empty);
			flattened = Regex.Replace(flattened, "</font>", string.Empty);
			flattened = Regex.Replace(flattened, "��", string.Empty);
			flattened = Regex.Replace(flattened, "\u0081Ë", "-");
			flattened = Regex.Replace(flattened, "<br>", "?");
			flattened = Regex.Replace(flattened, "<hr color=#CCCCCC>", "$");

			return flattened;
		}

		/// <summary>
		/// Parses exactly as getRawData, also appending the three header values to basicData, but
		/// keeps its rows in a local list and formats them into dataListing.
		/// </summary>
		public void old_getRawData(string school, string placeF, string placeT, string whattime, string depart){
			string output = string.Empty;
			string url = "http://www.oitakotsu.co.jp/i/apu/apu_disp.php";
			NameValueCollection form = new NameValueCollection () {
				{"dow", school},
				{"apu_dep", placeF},
				{"apu_arv", placeT},
				{"apu_time", whattime},
				{"apu_dist", depart},
				{"submit", "%8E%9E%8D%8F%95%5C%82%F0%95%5C%8E%A6"}
			};
			// UploadValues sends the form as a URL-encoded POST and returns the raw response
			// bytes, decoded here as UTF-7.
			using (WebClient downloader = new WebClient()) {
				output = System.Text.Encoding.UTF7.GetString (downloader.UploadValues (url, form));
			}
			string flattened = garbageTagTrimmer (output);
			int lastline = flattened.LastIndexOf ("<hr color=#CCCCCC>");
			if (lastline > 0) {
				output = flattened.Substring (0, lastline);
			}
			string[] sections = flattened.Split ('$');
			string[] rows = (sections.Length > 1 ? sections [1] : string.Empty).Split('?');
			List<string> rowList = System.Linq.Enumerable.ToList (rows);
			// Split always returns at least one piece, and the last one, after the final "?", is
			// not a row and is dropped. With no section 1, the single empty piece is dropped,
			// leaving no rows.
			rowList.RemoveAt (rowList.Count - 1);
			// Digits and hyphens go first, then the underscore, so "2_別府駅前" becomes "_別府駅前" and
			// then "別府駅前".
			string fromStop = Regex.Replace (placeF, @"[\d-]", "");
			string toStop = Regex.Replace (placeT, @"[\d-]", "");
			basicData.Add(Regex.Replace (fromStop, "_", ""));
			basicData.Add(Regex.Replace (toStop, "_", ""));
			if (school == "w") {
				basicData.Add ("登");
			} else {
				basicData.Add ("休");
			}
			List<busprop> formation = new List<busprop> ();
			foreach (string row in rowList) {
				// A row needs at least three '-'-separated fields; with fewer, fields[1] or
				// fields[2] throws IndexOutOfRangeException. Extra fields are ignored.
				string[] fields = row.Split ('-');
				formation.Add (new busprop (){ BusLine = fields [0], fromWhen = fields [1], toWhen = fields [2] });
				List<string> formatData = new List<string> ();
				foreach (busprop obj in formation) {
					int routeNumber = Convert.ToInt32(Regex.Replace(obj.BusLine, @"[^0-9]", string.Empty));
					formatData.Add (string.Format ("ルート {0} | {1} から {2} に到着",routeNumber.ToString(),obj.fromWhen,obj.toWhen));
				}
				// Replaced after every row, so after the loop it holds one string per row; with no
				// rows it keeps its earlier value.
				dataListing = formatData;
			}
		}

		/// <summary>
		/// Posts the form and appends rows to finalFormation without clearing it first; callers
		/// clear it beforehand. Section 1 of the "$" split holds the rows; a page without it has none.
		/// </summary>
		public void getRawData(string school, string placeF, string placeT, string whattime, string depart){
			string output = string.Empty;
			string url = "http://www.oitakotsu.co.jp/i/apu/apu_disp.php";
			NameValueCollection form = new NameValueCollection () {
				{"dow", school},
				{"apu_dep", placeF},
				{"apu_arv", placeT},
				{"apu_time", whattime},
				{"apu_dist", depart},
				{"submit", "%8E%9E%8D%8F%95%5C%82%F0%95%5C%8E%A6"}
			};
			using (WebClient downloader = new WebClient()) {
				output = System.Text.Encoding.UTF7.GetString (downloader.UploadValues (url, form));
			}
			string flattened = garbageTagTrimmer (output);
			int lastline = flattened.LastIndexOf ("<hr color=#CCCCCC>");
			if (lastline > 0) {
				output = flattened.Substring (0, lastline);
			}
			// Section 1 is the text between the first and second "$" marker.
			string[] sections = flattened.Split ('$');
			string[] rows = (sections.Length > 1 ? sections [1] : string.Empty).Split('?');
			List<string> rowList = System.Linq.Enumerable.ToList (rows);
			rowList.RemoveAt (rowList.Count - 1);
			// Same stripping as in old_getRawData: position 0's code "2_別府駅前" ends up as "別府駅前".
			string fromStop = Regex.Replace (placeF, @"[\d-]", "");
			string toStop = Regex.Replace (placeT, @"[\d-]", "");
			basicData.Add(Regex.Replace (fromStop, "_", "")); 
			basicData.Add(Regex.Replace (toStop, "_", ""));
			// Only "w" gets 登; every other code, "h" included, gets 休.
			if (school == "w") {
				basicData.Add ("登");
			} else {
				basicData.Add ("休");
			}
			foreach (string item in rowList) {
				// Fewer than three fields throws IndexOutOfRangeException, which faults
				// SearchingClick's task and leads to its error toast.
				string[] fields = item.Split ('-');
				finalFormation.Add(new busprop(){BusLine = fields [0], fromWhen = fields [1], toWhen = fields [2]});
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace ProjectJigoku
{
	/// <summary>
	/// Results live in static lists, so every new netclass instance sees the same data; callers
	/// create a fresh instance for each use.
	/// </summary>
	internal class netclass{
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
		/// Builds a new list on each call. The route label keeps only its digits, so "A12" becomes
		/// "12"; a label with no digits leaves an empty string, and Convert.ToInt32 throws
		/// FormatException on it.
		/// </summary>
		public List<Tuple<string,string,string>> returnFF(){
			List<Tuple<string,string,string>> yyy = new List<Tuple<string, string, string>> ();
			int lengthformation = yyy.Count;
			foreach (busprop item in finalFormation){
				int counter = Convert.ToInt32(Regex.Replace(item.BusLine, @"[^0-9]", string.Empty));
				yyy.Add (new Tuple<string, string, string>(counter.ToString(), item.fromWhen, item.toWhen));
			}
			return yyy;
		}

		public void deleter(){
			finalFormation.Clear ();
		}

		public List<busprop> finalform(){
			return finalFormation;
		}

		/// <summary>
		/// Flattens the page into separators: "&amp;nbsp;" becomes "-" between fields, "&lt;br&gt;"
		/// becomes "?" between rows, and the grey rule becomes "$" between sections. The order
		/// matters, because "--" is removed only after "&amp;nbsp;" has turned into "-", so two
		/// adjacent blanks vanish.
		/// </summary>
		public string garbageTagTrimmer(string source){
			string whoopty1 = Regex.Replace(source, "\n", string.Empty);
			string whoopty2 = Regex.Replace(whoopty1, "&nbsp;", "-");

			string whoopty3 = Regex.Replace(whoopty2, "<font color=#FF0000>", string.Empty);
			string whoopty4 = Regex.Replace(whoopty3, "<font color=#FF00FF>", string.Empty);
			string whoopty5 = Regex.Replace(whoopty4, "<font color=#00FF00>\u0091", string.Empty);
			string whoopty6 = Regex.Replace(whoopty5, "<font color=#FF7F50>", string.Empty);
			string whoopty7 = Regex.Replace(whoopty6, "<font color=#0000FF>", string.Empty);
			string whoopty8 = Regex.Replace(whoopty7, "--", string.Empty);
			string whoopty9 = Regex.Replace(whoopty8, "</font>", string.Empty);
			string whoopty10 = Regex.Replace(whoopty9, "��", string.Empty);
			string whoopty11 = Regex.Replace(whoopty10, "\u0081Ë", "-");
			string whoopty12 = Regex.Replace (whoopty11, "<br>", "?");
			string whoopty13 = Regex.Replace (whoopty12, "<hr color=#CCCCCC>", "$");

			return whoopty13;
		}

		public void old_getRawData(string school, string placeF, string placeT, string whattime, string depart){
			string output = string.Empty;
			string url = "http://www.oitakotsu.co.jp/i/apu/apu_disp.php";
			NameValueCollection readyalign = new NameValueCollection () {
				{"dow", school},
				{"apu_dep", placeF},
				{"apu_arv", placeT},
				{"apu_time", whattime},
				{"apu_dist", depart},
				{"submit", "%8E%9E%8D%8F%95%5C%82%F0%95%5C%8E%A6"}
			};
			using (WebClient downloader = new WebClient()) {
				output = System.Text.Encoding.UTF7.GetString (downloader.UploadValues (url, readyalign));
			}
			string knife = output;
			string garbaman = garbageTagTrimmer (knife);
			int lastline = garbaman.LastIndexOf ("<hr color=#CCCCCC>");
			if (lastline > 0) {
				knife = garbaman.Substring (0, lastline);
			}
			string[] knifeSharpening = garbaman.Split ('$');
			string[] stopGroup = (knifeSharpening.Length > 1 ? knifeSharpening [1] : string.Empty).Split('?');
			List<string> stopGroup2 = System.Linq.Enumerable.ToList (stopGroup); // cast string[] to List<string>
			stopGroup2.RemoveAt (stopGroup2.Count - 1);
			string regexPP1 = Regex.Replace (placeF, @"[\d-]", "");
			string regexPP2 = Regex.Replace (placeT, @"[\d-]", "");
			basicData.Add(Regex.Replace (regexPP1, "_", ""));
			basicData.Add(Regex.Replace (regexPP2, "_", ""));
			if (school == "w") {
				basicData.Add ("登");
			} else {
				basicData.Add ("休");
			}
			List<busprop> formation = new List<busprop> ();
			foreach (string loader135 in stopGroup2) {
				string[] crumbs = loader135.Split ('-');
				string finance = crumbs [1];
				string Tinance = crumbs [2];
				formation.Add (new busprop (){ BusLine = crumbs [0], fromWhen = finance, toWhen = Tinance });
				List<string> formatData = new List<string> ();
				foreach (busprop obj in formation) {
					int houseSwap = Convert.ToInt32(Regex.Replace(obj.BusLine, @"[^0-9]", string.Empty));
					formatData.Add (string.Format ("ルート {0} | {1} から {2} に到着",houseSwap.ToString(),obj.fromWhen,obj.toWhen));
				}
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
			NameValueCollection readyalign = new NameValueCollection () {
				{"dow", school},
				{"apu_dep", placeF},
				{"apu_arv", placeT},
				{"apu_time", whattime},
				{"apu_dist", depart},
				{"submit", "%8E%9E%8D%8F%95%5C%82%F0%95%5C%8E%A6"}
			};
			using (WebClient downloader = new WebClient()) {
				output = System.Text.Encoding.UTF7.GetString (downloader.UploadValues (url, readyalign));
			}
			string knife = garbageTagTrimmer (output);
			int lastline = knife.LastIndexOf ("<hr color=#CCCCCC>");
			if (lastline > 0) {
				output = knife.Substring (0, lastline);
			}
			string[] knifeSharpening = knife.Split ('$');
			string[] stopGroup = (knifeSharpening.Length > 1 ? knifeSharpening [1] : string.Empty).Split('?');
			List<string> stopGroup2 = System.Linq.Enumerable.ToList (stopGroup); // cast string[] to List<string>
			// Drops the last "?" piece, which follows the final row.
			stopGroup2.RemoveAt (stopGroup2.Count - 1);
			// Turns a display name such as "2_別府駅前" into "別府駅前".
			string regexPP1 = Regex.Replace (placeF, @"[\d-]", "");
			string regexPP2 = Regex.Replace (placeT, @"[\d-]", "");
			basicData.Add(Regex.Replace (regexPP1, "_", "")); 
			basicData.Add(Regex.Replace (regexPP2, "_", ""));
			if (school == "w") {
				basicData.Add ("登");
			} else {
				basicData.Add ("休");
			}
			foreach (string item in stopGroup2) {
				// Each row needs at least three "-" fields, or the indexing below throws.
				string[] crumbs = item.Split ('-');
				string busWho = crumbs [0];
				string finance = crumbs [1];
				string Tinance = crumbs [2];
				finalFormation.Add(new busprop(){BusLine = busWho, fromWhen = finance, toWhen = Tinance});
			}
		}
	}
}

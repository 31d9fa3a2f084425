// Stand-in for the bus company's timetable page (/i/apu/apu_disp.php), which these machines cannot reach.
// Every answer is computed from its own small timetable. The page is ASCII with no '+' or '$' in it,
// since the app decodes it as UTF-7 and splits it on '$'.

// The stops in the order of the app's list, by their numbers.
var stops = Enumerable.Range (2, 42).Concat (new[] { 46, 44, 45 }).ToArray ();
// Minutes from the first stop: one or two minutes between stops.
var offsets = stops.Select ((stop, i) => i + i / 2).ToArray ();
// Trip start times, in minutes after midnight: every 20 minutes on school days, every hour on holidays.
var starts = new Dictionary<string, int []> { ["w"] = Starts (6 * 60 + 30, 20), ["h"] = Starts (7 * 60, 60) };

var app = WebApplication.Create (args);
app.MapPost ("/i/apu/apu_disp.php", async (HttpRequest request) => {
	var form = await request.ReadFormAsync ();
	int Stop (string field) => Array.IndexOf (stops, int.Parse (form [field].ToString ().Split ('_') [0]));
	int from = Stop ("apu_dep"), to = Stop ("apu_arv"), time = int.Parse (form ["apu_time"]!) * 60;
	bool byDeparture = form ["apu_dist"] == "a";
	// Each start runs toward 45 (route A) and back toward 2 (route B); a trip serves the search when it
	// calls at the from stop before the to stop.
	var rows = starts [form ["dow"]!]
		.SelectMany ((start, k) => new[] { true, false }.Select (out45 => (route: (out45 ? "A" : "B") + (10 + k % 3), dep: start + At (from, out45), arv: start + At (to, out45))))
		.Where (trip => trip.dep < trip.arv && (byDeparture ? trip.dep : trip.arv) >= time)
		.OrderBy (trip => byDeparture ? trip.dep : trip.arv)
		.Take (10);
	var page = "<html><body>Timetable<hr color=#CCCCCC>\n"
		+ string.Concat (rows.Select (trip => $"<font color=#FF0000>{trip.route}</font>&nbsp;{Clock (trip.dep)}&nbsp;{Clock (trip.arv)}<br>\n"))
		+ "<hr color=#CCCCCC>\nEnd of timetable</body></html>\n";
	return Results.Content (page, "text/html");
});
app.Run ();

// The minutes from a trip's start to the stop.
int At (int stop, bool out45) => out45 ? offsets [stop] : offsets [^1] - offsets [stop];

// Starts from first on, every so many minutes, while the trip ends by 23:59.
int [] Starts (int first, int every) => Enumerable.Range (0, 24 * 60 / every).Select (k => first + k * every).Where (start => start + offsets [^1] <= 23 * 60 + 59).ToArray ();

static string Clock (int minutes) => $"{minutes / 60}:{minutes % 60:00}";

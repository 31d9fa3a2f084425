using System;

namespace ProjectJigoku
{
	/// <summary>
	/// Gives a time as the calendar's dtstart and dtend take it: milliseconds since 1970-01-01 UTC.
	/// </summary>
	interface IgetTime{
		long GetDateTimeMS (DateTime input);
	}

	/// <summary>
	/// The time as given, on the date Convert.ToDateTime has set: today.
	/// </summary>
	class getTimeClass : IgetTime{
		public long GetDateTimeMS (DateTime input){
			return new DateTimeOffset (input).ToUnixTimeMilliseconds ();
		}
	}

	/// <summary>
	/// The same time one day later.
	/// </summary>
	class getTimeTomorrowClass : IgetTime{
		public long GetDateTimeMS (DateTime input){
			return new getTimeClass ().GetDateTimeMS (input.AddDays (1));
		}
	}
}

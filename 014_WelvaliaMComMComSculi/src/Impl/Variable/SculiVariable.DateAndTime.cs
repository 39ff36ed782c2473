using System;

namespace Welvalia.MCom.MComSculi.Impl.Variable
{
	public partial class SculiVariable
	{
		/// <summary>
		/// Date part as an OLE automation date (whole days), the form Sculi takes for a date.
		/// </summary>
		private object DateTimeToDate(DateTime asDateTime)
		{
			return asDateTime.Date.ToOADate();
		}

		/// <summary>
		/// Time part as a fraction of a day, the form Sculi takes for a time.
		/// </summary>
		private object DateTimeToTime(DateTime asDateTime)
		{
			return asDateTime.TimeOfDay.TotalDays;
		}
	}
}

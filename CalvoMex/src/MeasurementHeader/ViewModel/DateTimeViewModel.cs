/*
 * Header field holding a date and time together with its display format. The format is fixed at
 * construction, while DateTime is set through the base SetValue helper.
 */
using System;

namespace CalvoMex.MeasurementHeader.ViewModel
{
	public class DateTimeViewModel : FieldViewModel
	{
		public string DateTimeFormat { get; }
		private DateTime _dateTime;
		public DateTime DateTime { get => this._dateTime; set { this.SetValue(ref this._dateTime, value); } }

		public DateTimeViewModel(int index, string label, string dateTimeFormat, DateTime dateTime) : base(index, label)
		{
			this.DateTimeFormat = dateTimeFormat;
			this.DateTime = dateTime;
		}
	}
}

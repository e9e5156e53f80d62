/*
 * Base for the header field view models, holding a label and a position index that are both fixed
 * once constructed.
 */
using System;

using CalvoMex.MVVM;

namespace CalvoMex.MeasurementHeader.ViewModel
{
	public class FieldViewModel : BindableBase
	{
		public string Label { get; }
		public int Index { get; }

		public FieldViewModel(int index, string label)
		{
			this.Index = index;
			this.Label = label;
		}
	}
}

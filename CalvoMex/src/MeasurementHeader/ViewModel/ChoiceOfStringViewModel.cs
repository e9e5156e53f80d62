/*
 * Header field whose value is one string picked from a fixed list. The list is copied into a
 * read-only snapshot, and Choice is set through the base SetValue helper.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.MeasurementHeader.ViewModel
{
	public class ChoiceOfStringViewModel : FieldViewModel
	{
		public IReadOnlyCollection<string> Choices { get; }
		private string _choice;
		public string Choice { get => this._choice; set { this.SetValue(ref this._choice, value); } }

		public ChoiceOfStringViewModel(int index, string label, IReadOnlyCollection<string> choices, string choice) : base(index, label)
		{
			this.Choices = choices.ToList().AsReadOnly();
			this.Choice = choice;
		}
	}
}

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace CalvoMex.MVVM.Commands
{

	/// <summary>
	/// Wraps a command and runs every incoming parameter through a converter first. The inner
	/// command sees only converted values, in both CanExecute and Execute.
	/// </summary>
	public class ConvertedCommand : ICommand
	{
		private ICommand Command { get; }
		private IValueConverter Converter { get; }
		private Type TargetType { get; }
		private object Parameter { get; }
		private CultureInfo Culture { get; }

		public event EventHandler CanExecuteChanged;

		public ConvertedCommand(ICommand command, IValueConverter converter, Type targetType = null, object parameter = null, CultureInfo cultureInfo = null)
		{
			this.Command = command ?? throw new ArgumentNullException(nameof(command));
			this.Converter = converter ?? throw new ArgumentNullException(nameof(converter));
			this.TargetType = targetType;
			this.Parameter = parameter;
			// Falls back to the invariant culture, so conversions do not depend on the UI culture.
			this.Culture = cultureInfo ?? CultureInfo.InvariantCulture;

			// Re-raises the inner command's CanExecuteChanged with this wrapper as sender, so
			// bound controls requery the wrapper.
			this.Command.CanExecuteChanged += (sender, e) => this.OnCanExecuteChanged();
		}

		private void OnCanExecuteChanged()
		{
			this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanExecute(object parameter)
		{
			// The converter runs on every CanExecute query, and an exception from it propagates
			// here too.
			return this.Command.CanExecute(this.Converter.Convert(parameter, this.TargetType, this.Parameter, this.Culture));
		}
		public void Execute(object parameter)
		{
			this.Command.Execute(this.Converter.Convert(parameter, this.TargetType, this.Parameter, this.Culture));
		}
	}

	/// <summary>
	/// The command stores a changeable object of any kind and sends if after a change to an underlying command, which depends upon the given value.
	/// </summary>
	public abstract class ListeningCommand : ICommand
	{
		/// <summary>
		/// Only a real change, compared by Equals and aware of null, swaps subscriptions and raises
		/// CanExecuteChanged. Setting an equal value does nothing.
		/// </summary>
		protected object Changeable
		{
			get => this._changeable;
			set
			{
				if (this._changeable == null && value != null || this._changeable != null && !this._changeable.Equals(value))
				{
					// Unsubscribe from the old object before replacing it so it stops raising
					// requeries.
					if (this._changeable is INotifyPropertyChanged previousProperty)
						previousProperty.PropertyChanged -= this.OnCanExecuteChanged;
					if (this._changeable is INotifyCollectionChanged previousCollection)
						previousCollection.CollectionChanged -= this.OnCanExecuteChanged;

					this._changeable = value;

					this.OnCanExecuteChanged();

					// Property and collection changes of the new object trigger a requery, because
					// the object can affect what the inner command allows.
					if (this._changeable is INotifyPropertyChanged newProperty)
						newProperty.PropertyChanged += this.OnCanExecuteChanged;
					if (this._changeable is INotifyCollectionChanged newCollection)
						newCollection.CollectionChanged += this.OnCanExecuteChanged;
				}
			}
		}
		private ICommand Command { get; }

		private object _changeable;

		public event EventHandler CanExecuteChanged;

		public ListeningCommand(ICommand command)
		{
			this.Command = command ?? throw new ArgumentNullException(nameof(command));

			this.Command.CanExecuteChanged += this.OnCanExecuteChanged;
		}

		private void OnCanExecuteChanged()
		{
			this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
		private void OnCanExecuteChanged(object sender, EventArgs e)
		{
			this.OnCanExecuteChanged();
		}

		protected bool CanExecute(object parameter)
		{
			return this.Command.CanExecute(parameter);
		}
		protected void Execute(object parameter)
		{
			this.Command.Execute(parameter);
		}

		/// <summary>
		/// The explicit interface members route to the protected ones. Derived classes decide how
		/// the parameter is supplied.
		/// </summary>
		bool ICommand.CanExecute(object parameter) { return this.CanExecute(parameter); }
		void ICommand.Execute(object parameter) { this.Execute(parameter); }
	}

	/// <summary>
	/// The command stores a target to execute upon and sends an execution to an underlying command, which depends upon that target.
	/// </summary>
	public class TargetedCommand : ListeningCommand, ICommand
	{
		/// <summary>
		/// Target is only stored and listened to. CanExecute and Execute still pass the caller's
		/// parameter.
		/// </summary>
		public object Target
		{
			get => this.Changeable;
			set => this.Changeable = value;
		}

		public TargetedCommand(ICommand command) : base(command) { }

		public new bool CanExecute(object parameter) { return base.CanExecute(parameter); }
		public new void Execute(object parameter) { base.Execute(parameter); }
	}

	/// <summary>
	/// The command stores a parameter to pass upon any execution from the outside and sends an execution to an underlying command, which depends upon that parameter.
	/// </summary>
	public class ParameteredCommand : ListeningCommand, ICommand
	{
		public object Parameter
		{
			get => this.Changeable;
			set => this.Changeable = value;
		}

		public ParameteredCommand(ICommand command) : base(command) { }

		public bool CanExecute() { return this.CanExecute(this.Parameter); }
		public void Execute() { this.Execute(this.Parameter); }

		/// <summary>
		/// A non-null incoming parameter is used in place of the stored one, and null uses the stored
		/// one. Only Execute replaces the stored parameter, so a query raises no event.
		/// </summary>
		bool ICommand.CanExecute(object parameter) { return this.CanExecute(parameter ?? this.Parameter); }
		void ICommand.Execute(object parameter) { if (parameter != null) this.Parameter = parameter; this.Execute(); }
	}
}

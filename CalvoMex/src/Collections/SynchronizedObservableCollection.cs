using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace CalvoMex.Collections
{
	/// <summary>
	/// Provides an <see cref="System.Collections.ObjectModel.ObservableCollection{T}"/> that 
	/// will sync changed event notifications through an associated 
	/// <see cref="SynchronizationContext"/>.  If that <see cref="SynchronizationContext"/> is not 
	/// provided, that creating thread's context is used.  I.e., if this collection is being created
	/// in a view-model on any STA thread, that associated synchronization context will be attempted
	/// so that the collection can safely communicate changed events back to any control or binding
	/// on the UI that is bound to it.
	/// </summary>
	public class SynchronizedObservableCollection<T> : BulkObservableCollection<T>, ISynchronizable
	{
		/// <summary>
		/// Gets the <see cref="SynchronizationContext"/> for the current instance of the <see cref="SynchronizedObservableCollection{T}"/>.
		/// </summary>
		public SynchronizationContext SynchronizationContext
		{
			get => _synchronizationContext;
			set => SetSynchronizationContext(value);
		}

		/// <summary>
		/// Gets a flag that indicates if this <see cref="SynchronizedObservableCollection{T}"/> instance utilizes a 
		/// <see cref="SynchronizationContext"/>.
		/// </summary>
		public bool UseSynchronizationContext => true;

		/// <summary>
		/// Gets a flag that indicates whether or not the <see cref="SynchronizationContext"/> is valid and that a 'Post' call is required.
		/// </summary>
		protected bool PostRequired
		{
			// A post is needed only when a context is set and it is not the calling thread's
			// current context.
			get
			{
				var result = true;

				if (SynchronizationContext == null)
				{
					result = false;
				}
				else if (SynchronizationContext == SynchronizationContext.Current)
				{
					result = false;
				}

				return result;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SynchronizedObservableCollection{T}"/> class.
		/// </summary>
		public SynchronizedObservableCollection()
			: this(SynchronizationContext.Current)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SynchronizedObservableCollection{T}"/> class.
		/// </summary>
		public SynchronizedObservableCollection(List<T> newItems)
			: base(newItems)
		{
			_locker = new object();
			// Set after base construction, so the initial items raise no events through the
			// context.
			SynchronizationContext = SynchronizationContext.Current;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SynchronizedObservableCollection{T}"/> class.
		/// </summary>
		public SynchronizedObservableCollection(SynchronizationContext synchronizationContext)
		{
			_locker = new object();
			SynchronizationContext = synchronizationContext;
		}

		/// <summary>
		/// Sets the <see cref="SynchronizationContext"/> to be used for posting of notifications.
		/// </summary>
		private void SetSynchronizationContext(SynchronizationContext value)
		{
			// Setting the same context again raises no PropertyChanged.
			lock (_locker)
			{
				if (SynchronizationContext != value)
				{
					_synchronizationContext = value;
					OnPropertyChanged(new PropertyChangedEventArgs("SynchronizationContext"));
				}
			}
		}

		/// <summary>
		/// Overrides the default behavior to post the 'OnCollectionChanged' event notification to the linked synchronization context.
		/// </summary>
		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (PostRequired)
			{
				// The event is raised on the context's thread and the caller waits for it, so
				// the args match the collection when handlers see them.
				SynchronizationContext.Send(delegate
				{
					// The lock serializes posted notifications against changes to the context
					// itself.
					lock (_locker)
					{
						base.OnCollectionChanged(e);
					}
				}, null);
			}
			else
			{
				base.OnCollectionChanged(e);
			}
		}

		/// <summary>
		/// Overrides the default behavior to post the 'OnPropertyChanged' event notification to the linked synchronization context.
		/// </summary>
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PostRequired)
			{
				SynchronizationContext.Post(delegate
				{
					lock (_locker)
					{
						base.OnPropertyChanged(e);
					}
				}, null);
			}
			else
			{
				base.OnPropertyChanged(e);
			}
		}

		private System.Threading.SynchronizationContext _synchronizationContext;
		/// <summary>
		/// Guards the context setter and the posted notifications, not the list contents.
		/// </summary>
		private readonly object _locker;
	}
}

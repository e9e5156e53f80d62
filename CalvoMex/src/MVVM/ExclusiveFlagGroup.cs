using System;

namespace CalvoMex.MVVM
{
    /// <summary>
    /// Represents a way to achieve mutual exclusivity with respect to a flag.
    /// </summary>
    /// <typeparam name="T">The type of the flag.</typeparam>
    /// <remarks>
    /// The group stores the instance whose flag was set last. Setting the flag of another instance
    /// replaces it, so at most one flag of the group is set at any time.
    /// </remarks>
    public sealed class ExclusiveFlagGroup<T> where T : class
    {
        private Action _onChanged;

        private T _current;

        /// <summary>
        /// Gets the instance of the underlying flag type that the flag has been set for.
        /// </summary>
        public T Current
        {
            get { return _current; }
            private set
            {
                // Because T is constrained to class, this compares references. Assigning the
                // instance that is already current fires nothing, whereas IsCurrent compares with
                // Equals.
                if (_current != value)
                {
                    _current = value;
                    // The handler fires after the store, so handlers already see the new Current.
                    _onChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Initializes an instance of <see cref="ExclusiveFlagGroup{T}"/>.
        /// </summary>
        public ExclusiveFlagGroup(Action onChanged = null)
        {
            // Adding null leaves the handler unset, and the null-conditional call then skips it.
            _onChanged += onChanged;
        }

        /// <summary>
        /// Gets a flag for the specified instance.
        /// </summary>
        /// <param name="instance">The instance to create a flag for.</param>
        /// <param name="onChanged">The handler to fire when the value has changed.</param>
        /// <returns>A flag for the specified instance that belongs to this group.</returns>
        public ExclusiveFlag CreateFlagFor(T instance, Action onChanged = null) => new ExclusiveFlag(instance, this, onChanged);

        /// <summary>
        /// Represents an exclusive flag.
        /// </summary>
        public readonly struct ExclusiveFlag
        {
            /// <summary>
            /// All state lives in the group, so every copy of this struct reports the same
            /// IsCurrent.
            /// </summary>
            private readonly ExclusiveFlagGroup<T> _group;
            private readonly T _self;

            /// <summary>
            /// Gets or sets the value of this flag.
            /// </summary>
            public bool IsCurrent
            {
                get => _self.Equals(_group.Current);
                set
                {
                    // A false assignment clears the group only when this flag is current, so it
                    // never clears another flag that holds the group.
                    if (value) _group.Current = _self;
                    else if (IsCurrent) _group.Current = default(T);
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ExclusiveFlag"/> structure.
            /// </summary>
            /// <param name="self">The instance the flag is being created for.</param>
            /// <param name="group">The exclusive flag group container.</param>
            /// <param name="onChanged">The handler to fire when the flag state has changed.</param>
            public ExclusiveFlag(T self, ExclusiveFlagGroup<T> group, Action onChanged = null)
            {
                _group = group ?? throw new ArgumentNullException(nameof(group));
                _self = self ?? throw new ArgumentNullException(nameof(self));
                // The handler is added to the group's shared delegate and never removed. It
                // therefore fires on every change of Current in the group, not only on changes to
                // this flag.
                if (onChanged != null) _group._onChanged += onChanged;
            }
        }
    }
}

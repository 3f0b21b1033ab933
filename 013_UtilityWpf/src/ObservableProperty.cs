/*
 * Holds a value in two slots, Value and Bound. Assign sets both together, while each property
 * setter changes only its own slot. No setter raises PropertyChanged; it is raised only through
 * OnPropertyChanged, which always names Bound.
 */
namespace Utility.Wpf
{
    using System.ComponentModel;
    using System.Windows;

    internal class ObservableProperty<T> : INotifyPropertyChanged
    {
        private T? _value;
        private T? _bound;

        public ObservableProperty(T value) => Assign(value);
        public ObservableProperty() : this(default) { }

        public T? Bound {
            get => _bound;
            set => _bound = value;
        }
        public T? Value {
            get => _value;
            set => _value = value;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void Assign(T value)
            => _bound = _value = value;

        protected virtual void OnPropertyChanged()
            => PropertyChanged?.Invoke(this, new(nameof(Bound)));
    }
}

/*
 * Base class for bindable models. It raises PropertyChanged for one or more property names, and
 * SetValue assigns a backing field and notifies only when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BelroVik
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsValidLicense
        {
            // True only with a license object whose season pass is active; without a license it is
            // false.
            get { return CommonState.License != null && CommonState.License.IsActiveSeasonPass; }
        }

        // Without names the calling property is notified.
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref field, value, new string[] { propertyName });
        }

        protected bool SetValue<T>(ref T field, T value, params string[] propertyNames)
        {
            // Uses the type's default equality, so a reference type without its own Equals counts
            // as unchanged only when it is the same instance. An unchanged value raises nothing
            // and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            NotifyPropertyChanged(propertyNames);
            return true;
        }

        public void NotifyPropertyChanged(params string[] propertyNames)
        {
            foreach (string name in propertyNames)
            {
                OnPropertyChanged(name);
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
